/*
 * Validates a message and shows it through the WPF MessageDialog, returning a Windows Forms
 * DialogResult. Two paths skip the dialog. If an error list is passed with OK buttons, the message
 * is added to that list instead of being shown. In test mode, the caller's simulated result is
 * returned. On every other path the parameters are checked, a displayed event is raised through
 * FormMessagesRegistry, and the dialog runs either directly or on a progress dialog's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dorrilia.Office.AddIn.Data;
using Dorrilia.Office.AddIn.Data.Events;
using Dorrilia.Office.AddIn.Helpers;
using Dorrilia.Office.AddIn.UI.WPF.Dialogs;
using Dorrilia.Office.AddIn.Views;
using Dorrilia.Office.ClientLibrary;
using Dorrilia.Office.ClientLibrary.Enums;
using Dorrilia.Office.Resources;

namespace Dorrilia.Office.AddIn.UI
{
    public static class DorriliaMessageBox
    {
        /// <summary>
        /// Throws ArgumentException with a localised message if the title or message is null or
        /// whitespace, or if the type is None. It also throws if a simulated result other than None
        /// is given outside test mode.
        /// </summary>
        private static void ValidateParameters(string dialogTitle, string message, FormMessageType messageType, DialogResult simulatedResult = DialogResult.None)
        {
            if (string.IsNullOrWhiteSpace(dialogTitle))
            {
                throw new ArgumentException(LocalisedResource.ExceptionMessageBoxNullCaption);
            }

            if (string.IsNullOrWhiteSpace(message))
            {
                throw new ArgumentException(LocalisedResource.ExceptionMessageBoxNullMessage);
            }

            if (messageType == FormMessageType.None)
            {
                throw new ArgumentException(LocalisedResource.ExceptionMessageBoxNullType);
            }

            if (!Office.BusinessLibrary.Security.LoginState.TestMode && simulatedResult != DialogResult.None)
            {
                throw new ArgumentException(LocalisedResource.ExceptionMessageBoxInvalidParameter);
            }
        }

        public static DialogResult Show(string message, string dialogTitle, FormMessageType messageType,
                                        MessageBoxButtons buttons = MessageBoxButtons.OK,
                                        DialogResult simulatedResult = DialogResult.None,
                                        ProgressDialog progressDialog = null,
                                        NotificationTypes icon = NotificationTypes.Error,
                                        List<string> errors = null)
        {
            // This path returns before validation, so a blank message or a None type is accepted
            // here. The list receives the refresh-all error text for the message type, not the
            // message itself. When buttons are OKCancel, the dialog is still shown even if a list
            // is given.
            if (errors != null && buttons == MessageBoxButtons.OK)
            {
                errors.Add(new ErrorMessageHelper().GetRefreshAllErrorMessage(messageType));
                return DialogResult.OK;
            }

            var result = DialogResult.None;
            
            ValidateParameters(dialogTitle, message, messageType, simulatedResult);

            var eventArgs = new MessageDisplayedEventArgs(messageType, message);
            // The event is raised before the test-mode return, so listeners see each validated
            // message in tests as well.
            FormMessagesRegistry.GetInstance().TriggerMessageFormDisplayedEvent(eventArgs);

            // In test mode no UI appears, and the result may be None if the caller gave no
            // simulated result.
            if (Office.BusinessLibrary.Security.LoginState.TestMode) return simulatedResult;

            if (progressDialog != null)
            {
                // Dispatcher.Invoke runs the dialog on the progress dialog's thread and waits for
                // it, so result is set by the time it is returned below.
                progressDialog.Dispatcher.Invoke((Action) (() =>
                {
                    result = MessageDialog.Show(message, dialogTitle, buttons, icon);
                }));
            }
            else
            {
                result = MessageDialog.Show(message, dialogTitle, buttons, icon);
            }

            return result;
        }
    }
}
