/*
 * A labelled ribbon tab, with no visibility or enabled state.
 */
namespace Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon
{
    public interface IRibbonTab : IRibbonControl, IHasLabel
    {
    }
}
