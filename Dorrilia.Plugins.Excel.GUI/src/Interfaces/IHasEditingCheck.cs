/*
 * A single read-only flag that a component exposes for the cell-editing check.
 */
namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IHasEditingCheck
    {
        bool CanShowWhenCellEdit { get; }
    }
}
