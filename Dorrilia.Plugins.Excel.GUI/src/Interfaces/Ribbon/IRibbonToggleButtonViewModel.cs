/*
 * A toggle ribbon button that combines the label, tip, command, icon, enabled and visible parts,
 * plus an IsChecked state that is read-only to callers.
 */
using Dorrilia.Integrations.Common.UI.Interfaces;
using System.ComponentModel;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon
{
    public interface IRibbonToggleButtonViewModel : IRibbonButtonViewModel, IRibbonControl, INotifyPropertyChanged, IHasLabel, IHasScreenTip, IHasSuperTip, IHasCommand, IHasIcons, IHasIsEnabled, IHasIsVisible
    {
        bool IsChecked { get; }
    }
}
