/*
 * Adds a checked state to a ribbon button, raising change notification only when IsChecked
 * actually changes.
 */
using Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    public class RibbonToggleButtonViewModel : RibbonButtonViewModel, IRibbonToggleButtonViewModel
    {
        private bool _isChecked;

        public bool IsChecked { get => _isChecked; set => this.RaiseAndSetIfChanged(ref _isChecked, value); }
    }
}
