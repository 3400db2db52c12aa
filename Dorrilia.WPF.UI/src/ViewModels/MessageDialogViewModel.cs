/*
 * Backs a modal message dialog. The constructors store the title and two message lines, turn a
 * DorriliaButton choice into five visibility flags, then wire five commands. Each command records
 * a DorriliaDlgResult and sets the owning window's DialogResult, which closes it, so DialogWindow
 * must be assigned before any button is pressed. Yes, OK and Continue close the window with true,
 * and No and Cancel close it with false.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Dorrilia.WPF.UI.Classes;
using Dorrilia.WPF.UI.Commands;
using Dorrilia.Plugins.Excel.GUI;

namespace Dorrilia.WPF.UI.ViewModels {
    public class MessageDialogViewModel : BaseViewModel {

        /// <summary>
        /// The window these handlers close. Each click handler throws a NullReferenceException
        /// while it is null.
        /// </summary>
        public Window DialogWindow {
            get; set;
        }

        public ICommand YesCommand {
            get; set;
        }

        public ICommand NoCommand {
            get; set;
        }

        public ICommand OKCommand {
            get; set;
        }

        public ICommand CancelCommand {
            get; set;
        }

        public ICommand ContinueCommand {
            get; set;
        }

        public string Title {
            get; set;
        } = string.Empty;

        public string Message1 {
            get; set;
        } = string.Empty;

        public string Message2 {
            get; set;
        } = string.Empty;

        /// <summary>
        /// Holds which button was pressed. It tells OK from Continue and No from Cancel, which the
        /// window's bool result cannot.
        /// </summary>
        public DorriliaDlgResult DialogResult {
            get; set;
        }

        /// <summary>
        /// These flags and the texts are plain auto-properties that raise no PropertyChanged. A
        /// change made after the view has bound them therefore does not reach the view.
        /// </summary>
        public bool IsOKButtonVisible {
            get; set;
        } = true;

        public bool IsCancelButtonVisible {
            get; set;
        } = true;

        public bool IsContinueButtonVisible {
            get; set;
        } = true;

        public bool IsYesButtonVisible {
            get; set;
        } = true;

        public bool IsNoButtonVisible {
            get; set;
        } = true;


        /// <summary>
        /// Chains to the four-argument constructor with empty texts and only the OK button visible.
        /// </summary>
        public MessageDialogViewModel() : this(string.Empty, string.Empty, DorriliaButton.OK) {
        }

        /// <summary>
        /// Chains on with an empty second message line.
        /// </summary>
        public MessageDialogViewModel(string title, string message, DorriliaButton buttons) : this(title, message, string.Empty, buttons) {
        }

        public MessageDialogViewModel(string title, string message1, string message2, DorriliaButton buttons) {

            Title = title;
            Message1 = message1;
            Message2 = message2;

            // Every listed case sets all five flags, so the true defaults never survive
            // construction. Casting an undefined number to DorriliaButton reaches the default
            // branch and throws.
            switch(buttons) {
                case DorriliaButton.OK:
                    IsOKButtonVisible = true;
                    IsCancelButtonVisible = false;
                    IsYesButtonVisible = false;
                    IsNoButtonVisible = false;
                    IsContinueButtonVisible = false;
                    break;
                case DorriliaButton.OKCancel:
                    IsOKButtonVisible = true;
                    IsCancelButtonVisible = true;
                    IsYesButtonVisible = false;
                    IsNoButtonVisible = false;
                    IsContinueButtonVisible = false;
                    break;
                case DorriliaButton.OKContinue:
                    IsOKButtonVisible = true;
                    IsCancelButtonVisible = false;
                    IsYesButtonVisible = false;
                    IsNoButtonVisible = false;
                    IsContinueButtonVisible = true;
                    break;
                case DorriliaButton.Cancel:
                    IsOKButtonVisible = false;
                    IsCancelButtonVisible = true;
                    IsYesButtonVisible = false;
                    IsNoButtonVisible = false;
                    IsContinueButtonVisible = false;
                    break;
                case DorriliaButton.YesNo:
                    IsOKButtonVisible = false;
                    IsCancelButtonVisible = false;
                    IsYesButtonVisible = true;
                    IsNoButtonVisible = true;
                    IsContinueButtonVisible = false;
                    break;
                case DorriliaButton.YesNoCancel:
                    IsOKButtonVisible = false;
                    IsCancelButtonVisible = true;
                    IsYesButtonVisible = true;
                    IsNoButtonVisible = true;
                    IsContinueButtonVisible = false;
                    break;
                default:
                    throw new ArgumentException("'buttons' is not a valid MessageBoxButton value");

            }

            // The command parameter x is ignored; each command only runs its click handler.
            YesCommand = new RelayCommand((x) => {
                YesClicked();
            });

            NoCommand = new RelayCommand((x) => {
                NoClicked();
            });

            OKCommand = new RelayCommand((x) => {
                OKClicked();
            });

            CancelCommand = new RelayCommand((x) => {
                CancelClicked();
            });

            ContinueCommand = new RelayCommand((x) => {
                ContinueClicked();
            });

        }

        /// <summary>
        /// Stores the view model's result first. Assigning the window's DialogResult closes a
        /// window shown with ShowDialog, so the result must already be in place when ShowDialog
        /// returns. WPF throws InvalidOperationException from that assignment if the window was not
        /// opened as a dialog.
        /// </summary>
        void CancelClicked() {
            if(DialogWindow == null) {
                throw new NullReferenceException("DialogWindow is null");
            }

            DialogResult = DorriliaDlgResult.Cancel;
            DialogWindow.DialogResult = false;
        }

        /// <summary>
        /// For a dialog built with OKCancel, pressing OK stores OK and ShowDialog returns true.
        /// Pressing Cancel stores Cancel and ShowDialog returns false.
        /// </summary>
        void OKClicked() {
            if (DialogWindow == null) {
                throw new NullReferenceException("DialogWindow is null");
            }
            DialogResult = DorriliaDlgResult.OK;
            DialogWindow.DialogResult = true;
        }

        void NoClicked() {
            if (DialogWindow == null) {
                throw new NullReferenceException("DialogWindow is null");
            }

            DialogResult = DorriliaDlgResult.No;
            DialogWindow.DialogResult = false;
        }

        void YesClicked() {
            if (DialogWindow == null) {
                throw new NullReferenceException("DialogWindow is null");
            }
            DialogResult = DorriliaDlgResult.Yes;
            DialogWindow.DialogResult = true;
        }

        /// <summary>
        /// Continue also closes with true, so a caller that checks only the bool result cannot tell
        /// it from OK.
        /// </summary>
        void ContinueClicked() {
            if (DialogWindow == null) {
                throw new NullReferenceException("DialogWindow is null");
            }

            DialogResult = DorriliaDlgResult.Continue;
            DialogWindow.DialogResult = true;
        }
    }
}
