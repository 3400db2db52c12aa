/*
 * Distinguishes two connection kinds: module query and module view.
 */
namespace Dorrilia.Plugins.Business.Persistence
{
    public enum ConnectionType
    {
        ModuleQuery,
        ModuleView
    }
}
