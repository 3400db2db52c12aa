/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace Dorrilia.Plugins.Business.Persistence
{
	public class SheetConnections
	{
		public SheetConnections()
		{ 
		}
	}
}
