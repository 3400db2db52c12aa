using System.ComponentModel;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon
{
    /// <summary>
    /// View model of one ribbon control (tab, group, button...), registered by id in the IRibbonAdapter.
    /// Not ExcelDna's IRibbonControl, which only carries the id of the control Excel calls back for.
    /// </summary>
    public interface IRibbonControl : INotifyPropertyChanged
    {
    }
}
