using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    /// <summary>
    /// Ribbon menu; each HasSubMenuItemNotification flag tells whether one of its items has a notice.
    /// </summary>
    public class RibbonMenuViewModel : RibbonButtonViewModel
    {
        private bool _hasSubMenuItemNotification1;
        private bool _hasSubMenuItemNotification2;

        public bool HasSubMenuItemNotification1 { get => _hasSubMenuItemNotification1; set => this.RaiseAndSetIfChanged(ref _hasSubMenuItemNotification1, value); }

        public bool HasSubMenuItemNotification2 { get => _hasSubMenuItemNotification2; set => this.RaiseAndSetIfChanged(ref _hasSubMenuItemNotification2, value); }
    }
}
