/*
 * Holds the bindable state of one ribbon button: visibility, the two enabled flags, a notification
 * marker, texts, a command and icons in five sizes. Every setter goes through
 * RaiseAndSetIfChanged, so listeners hear about a property only when its value actually differs.
 */
using System.Drawing;
using System.Windows.Input;
using Dorrilia.Integrations.Common.UI.ViewModels.BaseClasses;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    /// <summary>
    /// State of one ribbon button. Every change raises PropertyChanged, which makes the RibbonAdapter
    /// ask Excel to invalidate the ribbon. IsAddinEnabled is cleared while the add-in is disabled.
    /// </summary>
    public class RibbonButtonViewModel : ViewModelBase, IRibbonButtonViewModel
    {
        private bool _isVisible;
        private bool _isEnabled;
        /// <summary>
        /// This flag starts true while the others start false. A new button is therefore hidden and
        /// disabled until IsVisible and IsEnabled are set, but the add-in flag does not block it.
        /// </summary>
        private bool _isAddinEnabled = true;
        private bool _hasNotification;
        private string _label;
        private string _screenTip;
        private string _superTip;
        private ICommand _command;
        private Bitmap _icon16;
        private Bitmap _icon32;
        private Bitmap _icon48;
        private Bitmap _icon64;
        private Bitmap _icon128;

        public bool IsVisible { get => _isVisible; set => this.RaiseAndSetIfChanged(ref _isVisible, value); }

        public bool IsEnabled { get => _isEnabled; set => this.RaiseAndSetIfChanged(ref _isEnabled, value); }

        public bool IsAddinEnabled { get => _isAddinEnabled; set => this.RaiseAndSetIfChanged(ref _isAddinEnabled, value); }

        public bool HasNotification { get => _hasNotification; set => this.RaiseAndSetIfChanged(ref _hasNotification, value); }

        /// <summary>
        /// Setting the same string again raises nothing, because RaiseAndSetIfChanged compares the
        /// old and new values first.
        /// </summary>
        public string Label { get => _label; set => this.RaiseAndSetIfChanged(ref _label, value); }

        public string ScreenTip { get => _screenTip; set => this.RaiseAndSetIfChanged(ref _screenTip, value); }

        public string SuperTip { get => _superTip; set => this.RaiseAndSetIfChanged(ref _superTip, value); }

        public ICommand Command { get => _command; set => this.RaiseAndSetIfChanged(ref _command, value); }

        /// <summary>
        /// The bitmaps are stored as given, and nothing in this class disposes them.
        /// </summary>
        public Bitmap Icon16 { get => _icon16; set => this.RaiseAndSetIfChanged(ref _icon16, value); }

        public Bitmap Icon32 { get => _icon32; set => this.RaiseAndSetIfChanged(ref _icon32, value); }

        public Bitmap Icon48 { get => _icon48; set => this.RaiseAndSetIfChanged(ref _icon48, value); }

        public Bitmap Icon64 { get => _icon64; set => this.RaiseAndSetIfChanged(ref _icon64, value); }

        public Bitmap Icon128 { get => _icon128; set => this.RaiseAndSetIfChanged(ref _icon128, value); }
    }
}
