/*
 * Exposes a connection group tracker to whatever holds it.
 */
namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IHasConnectionGroupTracker
    {
        IConnectionGroupTracker ConnectionGroupTracker { get; }
    }
}
