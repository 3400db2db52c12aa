/*
 * Shows a message dialog after checking its title, text and type, and announces it through
 * FormMessagesRegistry before anything is displayed. In test mode nothing is shown and the
 * caller's simulated result is returned instead; outside test mode, passing a simulated result is
 * rejected. When an error list is passed with OK-only buttons, no dialog appears: a refresh-all
 * error text for the message type is appended to the list and OK is returned.
 */
namespace Dorrilia.Office.AddIn.UI
{
    #region using

    using System;
    using System.Collections.Generic;
    using Data;
    using BusinessLibrary.Security;
    using Resources;
    using System.Windows.Threading;
    using System.Windows.Forms;
    using AddIn.Data.Events;
    using Helpers;
    using Views;
    using WPF.Dialogs;
    using ClientLibrary.Enums;

    #endregion

    public static class OLDDorriliaMessageBox
    {
        /// <summary>
        /// Throws ArgumentException for a blank title, a blank message, a None message type, or a
        /// simulated result outside test mode, checked in that order, so the first failing rule
        /// decides which localised text the caller gets.
        /// </summary>
        private static void ValidateParameters(
            string dialogTitle,
            string message,
            FormMessageType messageType,
            DialogResult simulatedResult = DialogResult.None)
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

            if ((LoginState.TestMode == false) && (simulatedResult != DialogResult.None))
            {
                throw new ArgumentException(LocalisedResource.ExceptionMessageBoxInvalidParameter);
            }
        }

        public static DialogResult Show(
            string message,
            string dialogTitle,
            FormMessageType messageType,
            MessageBoxButtons buttons = MessageBoxButtons.OK,
            DialogResult simulatedResult = DialogResult.None,
            ProgressDialog progressDialog = null,
            NotificationTypes icon = NotificationTypes.ERROR,
            List<string> errors = null)
        {
            // This collecting path returns before validation and before the event is raised, so
            // messages gathered here are never announced to registry subscribers.
            if (errors != null && buttons == MessageBoxButtons.OK)
            {
                errors.Add(new ErrorMessageHelper().GetRefreshAllErrorMessage(messageType));
                return DialogResult.OK;
            }

            DialogResult result = DialogResult.None;

            ValidateParameters(dialogTitle, message, messageType, simulatedResult);

            var @event = new MessageDisplayedEventArgs(messageType, message);
            // The event is raised before the test-mode return, so subscribers see every validated
            // message even when no dialog is shown.
            FormMessagesRegistry.GetInstance().TriggerMessageFormDisplayedEvent(@event);

            if (LoginState.TestMode)
            {
                return simulatedResult;
            }

            // With a progress dialog, the message dialog is opened on that dialog's dispatcher
            // thread; Invoke blocks until it closes, so result is assigned before it is returned.
            if (progressDialog != null)
            {
                progressDialog.Dispatcher.Invoke(
                    () =>
                    {
                        result = OLDMessageDialog.Show(message, dialogTitle, buttons, icon);
                    }
                );
            }
            else
            {
                result = OLDMessageDialog.Show(message, dialogTitle, buttons, icon);
            }

            return result;
        }

    }

}
