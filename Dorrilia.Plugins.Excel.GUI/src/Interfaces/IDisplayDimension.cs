/*
 * A dimension's name and a count of its selected items.
 */
using Dorrilia.Plugins.Excel.GUI.ViewModels;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IDisplayDimension
    {
        string Name { get; }
        int SelectedCount { get; }
    }
}
