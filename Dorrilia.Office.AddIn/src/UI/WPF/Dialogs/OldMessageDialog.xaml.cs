using System.Windows;
using Forms = System.Windows.Forms;

using Dorrilia.Office.ClientLibrary.Enums;
using Dorrilia.WPF.UI.Views;

namespace Dorrilia.Office.AddIn.UI.WPF.Dialogs
{
    /// <summary>
    ///     Interaction logic for OLDMessageDialog.xaml
    /// </summary>
    public partial class OLDMessageDialog : DorriliaWindow
    {
        /// <summary>
        ///     The dialog result.
        /// </summary>
        private Forms.DialogResult _dialogResult;

        /// <summary>
        ///     Initializes a new instance of the <see cref="OLDMessageDialog" /> class.
        /// </summary>
        public OLDMessageDialog(NotificationTypes icon = NotificationTypes.Information)
        {
            // The icon argument is accepted here but not used.
            InitializeComponent();
        }

        /// <summary>
        ///     Displays message box style Dialog.
        /// </summary>
        /// <param name="text">Text to display in message Dialog.</param>
        /// <param name="dialogTitle">Title for Message dialog.</param>
        /// <param name="buttons">Which buttons should be shown in the dialog.</param>
        /// <param name="icon">Which icon should be show in the dialog.</param>
        /// <param name="confirmButtonText">The text displayed in the confirm button. (optional)</param>
        /// <returns>The dialog result.</returns>
        public static Forms.DialogResult Show(
            string text,
            string dialogTitle,
            Forms.MessageBoxButtons buttons,
            NotificationTypes icon = NotificationTypes.Information,
            string confirmButtonText = null)
        {
            // Only MessageBoxButtons.OK hides the cancel button. Every other button set shows OK
            // and Cancel.
            var message = new OLDMessageDialog(icon);

            if (buttons != Forms.MessageBoxButtons.OK)
            {
                message.ShowCancelButton();
            }

            message.SetDialogTitle(dialogTitle);

            // A null or blank text keeps the default OK caption.
            if (!string.IsNullOrWhiteSpace(confirmButtonText))
            {
                message.SetConfirmButtonText(confirmButtonText);
            }

            // The result is DialogResult.OK only when OK was clicked. Cancel, the X button or any
            // other way of closing returns None.
            return message.ShowDialog(text);
        }

        /// <summary>
        ///     Displays message box style Dialog.
        /// </summary>
        /// <param name="text">Text to display in message Dialog.</param>
        /// <param name="dialogTitle">Title for Message dialog.</param>
        /// <param name="buttons">Which buttons should be shown in the dialog.</param>
        /// <param name="confirmButtonText">The text displayed in the confirm button. (optional)</param>
        /// <returns>Returns the result of the message dialog.</returns>
        public static Forms.DialogResult Show(
            string text,
            string dialogTitle,
            Forms.MessageBoxButtons buttons,
            string confirmButtonText)
        {
            // Uses the Information icon when only a button text is given.
            return Show(text, dialogTitle, buttons, NotificationTypes.Information, confirmButtonText);
        }

        /// <summary>
        ///     Shows a message with no return value
        /// </summary>
        /// <param name="text">The text to display in window</param>
        public void Show(string text = "")
        {
            SetText(text);
            // Shows the window without blocking, so no result is returned.
            base.Show();
        }

        /// <summary>
        ///     Shows message as a dialog and returns results
        /// </summary>
        /// <param name="text">The text to display in window</param>
        public Forms.DialogResult ShowDialog(string text)
        {
            SetText(text);
            ShowDialog();
            // Stays at its default, None, unless btnOk_Click set it before the window closed.
            return _dialogResult;
        }

        /// <summary>
        ///     Sets confirm button text.
        /// </summary>
        /// <param name="confirmButtonText">Text to place in confirm button.</param>
        public void SetConfirmButtonText(string confirmButtonText)
        {
            btnOk.Content = confirmButtonText;
        }

        /// <summary>
        ///     Shows the cancel button.
        /// </summary>
        public void ShowCancelButton()
        {
            btnCancel.Visibility = Visibility.Visible;
        }

        /// <summary>
        ///     Sets the dialog title.
        /// </summary>
        /// <param name="dialogTitle">The text to set the title of the dialog as.</param>
        public void SetDialogTitle(string dialogTitle)
        {
            // A null or whitespace title leaves the current title unchanged.
            if (string.IsNullOrWhiteSpace(dialogTitle))
            {
                return;
            }
            lblDialogTitle.Text = dialogTitle;
        }

        /// <summary>
        ///     Sets the text combining the text with the bullet points gathered.
        /// </summary>
        /// <param name="text">Text to display in the window.</param>
        private void SetText(string text)
        {
            // The text is passed to FormattedTextBlock unchanged. Any markup it holds is
            // interpreted by that control.
            ftbMessage.FormattedText = text;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            _dialogResult = Forms.DialogResult.OK;
            Close();
        }
    }
}
