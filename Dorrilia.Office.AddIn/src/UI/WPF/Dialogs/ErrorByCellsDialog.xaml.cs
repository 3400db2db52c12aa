using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using Dorrilia.Office.Resources;

using Clipboard = System.Windows.Forms.Clipboard;
using ListBoxItem = System.Windows.Controls.ListBoxItem;

namespace Dorrilia.Office.AddIn.UI.WPF.Dialogs
{
    /// <summary>
    ///     Interaction logic for ErrorByCellsDialog.xaml
    /// </summary>
    public partial class ErrorByCellsDialog
    {
        /// <summary>
        /// Stays false unless the send button was pressed, so closing the window any other way
        /// reads as a decline.
        /// </summary>
        private bool continueClicked;

        /// <summary>
        /// When cellConflicts is true the dialog uses the data conflict texts, otherwise the data
        /// type texts. A non-null errorsString replaces the data type warning message, and the
        /// label below it then repeats the standard data type message.
        /// </summary>
        public ErrorByCellsDialog(
            bool cellConflicts,
            List<string> contents,
            string errorsString = null)
        {
            InitializeComponent();
            string title, validationTitle, validationMessage, proceedButton;
            if (cellConflicts)
            {
                title = LocalisedResource.cellConflictsDataConflictsTitle;
                validationTitle = LocalisedResource.cellConflictsDataConflictsWarningTitle;
                validationMessage = LocalisedResource.cellConflictsDataConflictsWarningMessage;
                proceedButton = LocalisedResource.cellConflictsDataConflictsProceedButton;
                lblErrors.Text = LocalisedResource.DataConflictsLabel;
            }
            else
            {
                title = LocalisedResource.cellConflictsDatatypesTitle;
                validationTitle = LocalisedResource.cellConflictsDatatypesWarningTitle;
                validationMessage = LocalisedResource.cellConflictsDatatypesWarningMessage;
                proceedButton = LocalisedResource.cellConflictsDatatypesProceedButton;
                if (errorsString != null)
                {
                    validationMessage = errorsString;
                    lblErrors.Visibility = Visibility.Visible;
                    lblErrors.Text = LocalisedResource.cellConflictsDatatypesWarningMessage;
                }
            }

            // Labels are set before the list is filled. Both need InitializeComponent to have
            // created the named controls.
            LoadLabels(title, validationTitle, validationMessage, proceedButton);
            LoadContent(contents);
        }

        /// <summary>
        /// True only after the send button was clicked; read it after the dialog has closed.
        /// </summary>
        public bool GetIsContinueClicked()
        {
            return continueClicked;
        }

        private void LoadLabels(string title, string validationTitle, string validationMessage, string proceedButton)
        {
            txtTitle.Text = title;
            // The title and message are joined with a line break, and the title is wrapped in b
            // tags for the notification control to format.
            ctlValidation.MessageText = string.Format("<b>{0}</b>{1}{2}", validationTitle, System.Environment.NewLine, validationMessage);
            btnSendChanges.Content = proceedButton;
        }

        /// <summary>
        ///     Updates the list box to the specified contents.
        /// </summary>
        /// <param name="contents">
        ///     The contents.
        /// </param>
        public void LoadContent(List<string> contents)
        {
            // A null list is treated as empty, so the list box is cleared and left blank.
            if (contents == null)
            {
                contents = new List<string>();
            }

            lstCellList.Items.Clear();
            foreach (var content in contents)
            {
                lstCellList.Items.Add(content);
            }
        }

        /// <summary>
        ///     Reads the combination of items in the list to a single string.
        /// </summary>
        private string ReadListToString()
        {
            // Starts as null, so an empty list returns null instead of an empty string. Each item
            // is followed by a newline, the last one included.
            string result = null;
            foreach (var item in lstCellList.Items)
            {
                result += item + System.Environment.NewLine;
            }

            return result;
        }


        /// <summary>
        ///     Click handler for sending changes.
        /// </summary>
        /// <param name="sender">
        ///     The object being that called the invoke.
        /// </param>
        /// <param name="e">
        ///     The event arguments.
        /// </param>
        private void SendChanges_Click(object sender, RoutedEventArgs e)
        {
            continueClicked = true;
            Close();
        }

        /// <summary>
        ///     Click handler for copying the content from the dialong to the clip board.
        /// </summary>
        /// <param name="sender">
        ///     The object sending the invoke.
        /// </param>
        /// <param name="e">
        ///     The event arguments for the invoke.
        /// </param>
        private void CopyToClipboard_Click(object sender, RoutedEventArgs e)
        {
            // Called from the WPF click handler, which runs on the UI thread.
            string text = ReadListToString();
            if (!string.IsNullOrEmpty(text))
            {
                Clipboard.SetText(text);
            }
        }

        /// <summary>
        ///     Overrides the default mouse click handler.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        private void TopBarMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
