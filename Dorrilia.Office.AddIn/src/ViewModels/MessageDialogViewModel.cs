/*
 * View model for a message dialog. It holds a title, two messages, five button visibility flags
 * and five commands, and records which button was pressed. The constructor turns a DorriliaButton
 * value into the visibility flags and creates the commands. Each command stores a
 * DorriliaDlgResult and then sets DialogWindow.DialogResult, which closes the window shown through
 * ShowDialog. DialogWindow must therefore be assigned before any command runs, or the command
 * throws.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Dorrilia.Office.AddIn.Classes;
using Dorrilia.WPF.UI.Commands;
using Dorrilia.WPF.UI.ViewModels;

namespace Dorrilia.Office.AddIn.ViewModels
{
    public class MessageDialogViewModel : BaseViewModel
    {
        public string Title { get; set; } = string.Empty;

        public string Message1 { get; set; } = string.Empty;

        public string Message2 { get; set; } = string.Empty;

        /// <summary>
        /// The window that the commands close. No constructor sets it.
        /// </summary>
        public Window DialogWindow { get; set; }

        /// <summary>
        /// The five flags start as true, but every valid constructor path overwrites all of them.
        /// </summary>
        public bool IsOKButtonVisible { get; set; } = true;

        public bool IsCancelButtonVisible { get; set; } = true;

        public bool IsContinueButtonVisible { get; set; } = true;

        public bool IsYesButtonVisible { get; set; } = true;

        public bool IsNoButtonVisible { get; set; } = true;

        public ICommand YesCommand { get; set; }

        public ICommand NoCommand { get; set; }
        
        public ICommand OKCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public ICommand ContinueCommand { get; set; }

        /// <summary>
        /// Keeps its default until a command runs, so a window closed by other means reports that
        /// default.
        /// </summary>
        public DorriliaDlgResult DialogResult { get; set; }

        /// <summary>
        /// Gives an OK-only dialog with an empty title and empty messages.
        /// </summary>
        public MessageDialogViewModel() : this(string.Empty, string.Empty, DorriliaButton.OK)
        {
            
        }
        
        public MessageDialogViewModel(string title, string message, DorriliaButton buttons)  : this(title, message, string.Empty, buttons)
        {
        }

        public MessageDialogViewModel(string title, string message1, string message2, DorriliaButton buttons) : base()
        {
            Title = title;
            Message1 = message1;
            Message2 = message2;

            // Exactly one combination of flags applies to each DorriliaButton value. For example,
            // YesNoCancel shows Yes, No and Cancel and hides OK and Continue.
            switch (buttons)
            {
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
                // Any other value, such as an integer cast to DorriliaButton, throws here before
                // the commands are created.
                default:
                    throw new ArgumentException("'buttons' is not a valid MessageBoxButton value");
            }

            // The command parameter is ignored, and each command calls its handler without a
            // guard.
            YesCommand = new RelayCommand(x => YesClicked());
            NoCommand = new RelayCommand(x => NoClicked());
            OKCommand = new RelayCommand(x => OKClicked());
            CancelCommand = new RelayCommand(x => CancelClicked());
            ContinueCommand = new RelayCommand(x => ContinueClicked());
        }
        
        /// <summary>
        /// Cancel and No set the window's bool result to false, while OK, Yes and Continue set it
        /// to true. Callers that need to know the exact button must read the model's DialogResult.
        /// </summary>
        private void CancelClicked()
        {
            if (DialogWindow == null)
                throw new NullReferenceException("DialogWindow is null");
            
            // The model result is set before the window closes, so code that resumes after
            // ShowDialog returns already sees it.
            DialogResult = DorriliaDlgResult.Cancel;
            DialogWindow.DialogResult = false;
        }

        private void OKClicked()
        {
            if (DialogWindow == null)
                throw new NullReferenceException("DialogWindow is null");
            
            DialogResult = DorriliaDlgResult.OK;
            DialogWindow.DialogResult = true;
        }

        private void NoClicked()
        {
            if (DialogWindow == null)
                throw new NullReferenceException("DialogWindow is null");
            
            DialogResult = DorriliaDlgResult.No;
            DialogWindow.DialogResult = false;
        }

        private void YesClicked()
        {
            if (DialogWindow == null)
                throw new NullReferenceException("DialogWindow is null");
            
            DialogResult = DorriliaDlgResult.Yes;
            DialogWindow.DialogResult = true;
        }

        private void ContinueClicked()
        {
            if (DialogWindow == null)
                throw new NullReferenceException("DialogWindow is null");
            
            DialogResult = DorriliaDlgResult.Continue;
            DialogWindow.DialogResult = true;
        }
    }
}
