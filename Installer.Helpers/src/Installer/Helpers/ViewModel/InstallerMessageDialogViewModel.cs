/*
 * Holds the text, button visibility, delay choices and outcome for the installer message dialog.
 * The constructor fills in the texts, loads the delay list and preselects its first entry, then
 * maps the MessageBoxButton value to three visibility flags. The Yes, No and Cancel commands
 * record a DorriliaDlgResult and close the window held in DialogWindow, which the view sets when
 * it receives this object as its DataContext. Callers read DialogResult and SelectedDelay after
 * the modal dialog returns.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Dorrilia.WPF.UI;
using Dorrilia.WPF.UI.Classes;
using Dorrilia.WPF.UI.Commands;
using Dorrilia.WPF.UI.ViewModels;
using Dorrilia.Plugins.Excel.GUI;
using MessageBoxButton = Dorrilia.WPF.UI.MessageBoxButton;

namespace Installer.Helpers.ViewModel
{
    /// <summary>
    /// ViewModel for the Dorrilia Message Dialog
    /// </summary>
    public class InstallerMessageDialogViewModel : BaseViewModel
    {
        /// <summary>
        /// These plain properties raise no change notification, so values changed after the view
        /// binds are not shown.
        /// </summary>
        public string Title { get; set; } = string.Empty;
        public string Message1 { get; set; } = string.Empty;
        public string Message2 { get; set; } = string.Empty;

        public bool IsCancelButtonVisible { get; set; } = true;
        public bool IsYesButtonVisible { get; set; } = true;
        public bool IsNoButtonVisible { get; set; } = true;
        public Window DialogWindow { get; set; }
        public ICommand YesCommand { get; set; }
        public ICommand NoCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        private List<DelayTime> _times = new List<DelayTime>();
        public List<DelayTime> DelayTimes
        {
            get { return _times; }
            set
            {
                _times = value;
                RaisePropertyChangedEvent("DelayTimes");
            }
        }

        private DelayTime _delayTime;
        public DelayTime SelectedDelay
        {
            get
            {
                return _delayTime;
            }
            set
            {
                // Assigning a value equal by == to the current one raises no notification.
                if (_delayTime == value) return;
                _delayTime = value;
                RaisePropertyChangedEvent("SelectedDelay");
            }
        }
        /// <summary>
        /// Stays at the enum's default value if the window closes without any of the three commands
        /// running.
        /// </summary>
        public DorriliaDlgResult DialogResult { get; set; }

        public InstallerMessageDialogViewModel(string title, string message, MessageBoxButton buttons)
            :this(title, message, string.Empty, buttons)
        { }

        public InstallerMessageDialogViewModel(string title, string message1, string message2, MessageBoxButton buttons)
        {
            Title = title;
            Message1 = message1;
            Message2 = message2;
            DelayTimes = InstallerDelayTimes.GetDelayTimes();
            // Indexing the first entry throws if GetDelayTimes returns an empty list.
            SelectedDelay = DelayTimes[0];

            switch (buttons)
            {
                // For OKCancel the Yes button stands in for OK, and No is hidden.
                case MessageBoxButton.OKCancel:
                    IsCancelButtonVisible = true;
                    IsYesButtonVisible = true;
                    IsNoButtonVisible = false;
                    break;
                case MessageBoxButton.YesNo:
                    IsCancelButtonVisible = false;
                    IsYesButtonVisible = true;
                    IsNoButtonVisible = true;
                    break;
                case MessageBoxButton.YesNoCancel:
                    IsCancelButtonVisible = true;
                    IsYesButtonVisible = true;
                    IsNoButtonVisible = true;
                    break;
                // Any other value is logged and rejected with an ArgumentException.
                default:
                    _log.Error("InstallerMessageDialogViewModel InstallerMessageDialogViewModel 'buttons' is not a valid MessageBoxButton value");
                    throw new ArgumentException("'buttons' is not a valid MessageBoxButton value");
            }

            this.YesCommand = new RelayCommand(x => { YesClicked(); });
            this.NoCommand = new RelayCommand(x => { NoClicked(); });
            this.CancelCommand = new RelayCommand(x => { CancelClicked(); });
        }

        private void CancelClicked()
        {
            // The view assigns DialogWindow when this object becomes its DataContext; without it
            // there is no window to close, so the click is logged and thrown as an error.
            if (DialogWindow == null)
            {
                _log.Error("MessageDialogViewModel CancelCLicked DialogWindow is null");
                throw new NullReferenceException("DialogWindow is null");
            }
            DialogResult = DorriliaDlgResult.Cancel;
            DialogWindow.DialogResult = false;
        }

        private void NoClicked()
        {
            if (DialogWindow == null)
            {
                _log.Error("MessageDialogViewModel NoClicked DialogWindow is null");
                throw new NullReferenceException("DialogWindow is null");
            }
            DialogResult = DorriliaDlgResult.No;
            // The window's bool DialogResult cannot tell No from Cancel, so both set it to false,
            // and the difference is kept in this view model's DialogResult.
            DialogWindow.DialogResult = false;
        }

        private void YesClicked()
        {
            if (DialogWindow == null)
            {
                _log.Error("MessageDialogViewModel YesClicked DialogWindow is null");
                throw new NullReferenceException("DialogWindow is null");
            }
            DialogResult = DorriliaDlgResult.Yes;
            // Setting DialogResult on a window opened with ShowDialog closes it and returns
            // control to the caller.
            DialogWindow.DialogResult = true;
        }
    }
}
