/*
 * Code-behind for a WPF window that shows formatted text with an OK button and an optional cancel
 * button, and returns a Windows Forms DialogResult. The static Show creates the window, sets the
 * title, buttons and confirm text, and shows it modally. ShowDialog(string) puts the text into the
 * FormattedTextBlock before blocking and then returns the stored result.
 */
using System.Windows;
using Dorrilia.Office.ClientLibrary.Enums;
using Dorrilia.WPF.UI.Views;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Dorrilia.Office.AddIn.UI.WPF.Dialogs
{
    public partial class MessageDialog : DorriliaWindow
    {
        /// <summary>
        /// Stays at its default, None, unless btnOk_Click sets it to OK, so closing the window any
        /// other way returns None.
        /// </summary>
        private DialogResult _dialogResult;

        public MessageDialog(NotificationTypes icon = NotificationTypes.Error)
        {
            InitializeComponent();
        }

        public static DialogResult Show(string text, string dialogTitle, MessageBoxButtons buttons,
                                        NotificationTypes icon = NotificationTypes.Error,
                                        string confirmButtonText = null
                                        )
        {
            var msgdlg = new MessageDialog(icon);
            // Any value other than OK, such as YesNo, only makes the one cancel button visible.
            if (buttons != MessageBoxButtons.OK)
                msgdlg.ShowCancelButton();

            msgdlg.SetDialogTitle(dialogTitle);

            if (!string.IsNullOrWhiteSpace(confirmButtonText))
                msgdlg.SetConfirmButtonText(confirmButtonText);

            return msgdlg.ShowDialog(text);
        }

        public static DialogResult Show(string text, string dialogTitle, MessageBoxButtons buttons,
                               string confirmButtonText)
        {
            return Show(text, dialogTitle, buttons, NotificationTypes.Error, confirmButtonText);
        }

        /// <summary>
        /// Shows the window without blocking and returns no result, unlike ShowDialog(string).
        /// </summary>
        public void Show(string text = "")
        {
            SetText(text);
            base.Show();
        }

        public DialogResult ShowDialog(string text)
        {
            SetText(text);
            ShowDialog();
            return _dialogResult;
        }

        public void SetConfirmButtonText(string confirmButtonText)
        {
            btnOk.Content = confirmButtonText;
        }

        public void ShowCancelButton()
        {
            btnCancel.Visibility = Visibility.Visible;
        }

        public void SetDialogTitle(string dialogTitle)
        {
            // A blank title keeps the title text the window already has.
            if (string.IsNullOrWhiteSpace(dialogTitle)) return;
            lblDialogTitle.Text = dialogTitle;
        }

        private void SetText(string text)
        {
            ftbMessage.FormattedText = text;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            _dialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }
    }
}
