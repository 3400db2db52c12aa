/*
 * Static helper for the add-in's windows and errors. It parents WPF dialogs to the host process
 * window, exposes the Excel and PowerPoint windows, and turns exceptions into log entries and user
 * dialogs. The static constructor clears LoginState before any member is used. HandleException
 * logs each error and handles ticket timeouts apart from other failures. For web errors it picks a
 * log title from the HTTP status code in the message. ErrorDumpEmail builds percent-encoded error
 * text with product information appended.
 */
using System;
using System.Diagnostics;
using Dorrilia.Office.AddIn.Data;
using Dorrilia.Office.AddIn.Handlers;
using Dorrilia.Office.AddIn.UI;
using Dorrilia.Office.AddIn.UI.WPF.Dialogs;
using Dorrilia.Office.Api.Common;
using Dorrilia.Office.BusinessLibrary.Product;
using Dorrilia.Office.BusinessLibrary.Security;
using Dorrilia.Office.BusinessLibrary.Security.Authentication;
using Dorrilia.Office.Resources;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.PPTX.Modules;
using Exception = System.Exception;
using Window = Microsoft.Office.Interop.Excel.Window;
using Microsoft.Office.Interop.PowerPoint;

namespace Dorrilia.Office.AddIn
{
    public static class ViewManager
    {        
        public static void SetWindowOwner(System.Windows.Window dialog)
        {
            // Using the process main window as owner ties the dialog to the host application's
            // window.
            var interop = new System.Windows.Interop.WindowInteropHelper(dialog);
            // The example uses Process.GetCurrentProcess().MainWindowHandle as an IntPtr object. This returns the main window handle of the current process regardless of whoever it was called from. 
            interop.Owner = Process.GetCurrentProcess().MainWindowHandle;
        }

        private static Dorrilia.Plugins.Logging.LoggingProxy.ILoggingProxy _log = new LoggingFactory<LoggingProxy>().Create();

        public static Window ExcelWindow { get; set; }
        public static DocumentWindow PptWindow { get; set; }
        public static int numberOfChanges = 0;
        public static string ErrorInfo;
        public static bool IndexErrorMessageDisplayed = false;

        public static void SetTestMode( bool testMode)
        {
            LoginState.TestMode = testMode;
        }

        public static bool AuthenticateUser(ref IService service)
        {
            return true;
        }


        /// <summary>
        /// Checks if a workbook is open.
        /// </summary>
        /// <returns></returns>
        public static bool CheckAWorkbookIsOpen()
        {
            // ActiveWindow is null when Excel has no workbook window open.
            return ExcelAddin.ExcelApp.ActiveWindow != null;
        }

        /// <summary>
        /// Runs once before ViewManager is first used, so the login state starts as logged out,
        /// with no service and test mode off.
        /// </summary>
        static ViewManager()
        {
            LoginState.SetService(null);
            LoginState.LoggedIn = false;
            LoginState.TestMode = false;
        }

        public static void HandleException(Exception e, string viewguid, string cachedErrorMessage = null)
        {
            // Every handled exception resets the pending change count to zero.
            numberOfChanges = 0;
            _log.Error(e.Message, e);

            //token has expired
            if (typeof(TicketTimeoutException) == e.GetType() || (cachedErrorMessage != null && cachedErrorMessage.Contains("401")))
            {
                // The type test is exact, so subclasses of TicketTimeoutException skip this
                // branch. A cached message containing 401 also counts as a timeout. Handling stops
                // after this message box.
                OLDDorriliaMessageBox.Show(LocalisedResource.errorTimeoutMessage, LocalisedResource.errorTimeoutTitle, FormMessageType.TimeoutException,
                    System.Windows.Forms.MessageBoxButtons.OK);
                return;
            }

            var exType = e.GetType();
            // This is also an exact type match, so subclasses of WebException fall through to the
            // general branch.
            if (exType == typeof(System.Net.WebException))
            {
                var exceptionMessage = e.Message;
                var title = LocalisedResource.ExceptionConnectingToServer;
                // The checks run in this order and the first matching code wins. A message with
                // none of these codes keeps the connection-error title.
                if (exceptionMessage.Contains("(401)"))
                {
                    title = LocalisedResource.ExceptionUsingViewWithLogin;
                }
                else if (exceptionMessage.Contains("(400)"))
                {
                    title = LocalisedResource.ExceptionSendingData;
                }
                else if (exceptionMessage.Contains("(512)"))
                {
                    title = LocalisedResource.ExceptionInternalError;
                }
                else if (exceptionMessage.Contains("(513)"))
                {
                    title = LocalisedResource.ExceptionUpdate;
                }
                else if (exceptionMessage.Contains("(514)"))
                {
                    title = LocalisedResource.ExceptionReceivingData;
                }
                else if (exceptionMessage.Contains("(500)"))
                {
                    title = LocalisedResource.ExceptionUsingView;
                }
                // The chosen title is only logged, and the dialog is built from the exception
                // itself.
                _log.Error(title);

                ExceptionMessageDialog.Show(e);
            }
            else if (exType == typeof(OutOfSpaceException))
            {
                ExceptionMessageDialog.Show(e);
            }
            else
            {
                // If showing the dialog fails, that failure is logged instead of being thrown back
                // to the caller.
                try
                {
                    ExceptionMessageDialog.Show(e);
                }
                catch (Exception ex)
                {
                    _log.Error(ex.Message);
                }
            }
        }

        /// <summary>
        /// Percent-encoded CR LF, used as the line break in the email text.
        /// </summary>
        const string newline = "%0D%0A";

        public static string ErrorDumpEmail(string errorText)
        {
            // A CRLF becomes %0D%0A followed by two spaces, and & becomes %26. For example
            // "a\r\nb&c" turns into "%0D%0Aa%0D%0A  b%26c%0D%0A", followed by
            // ProductHelper.InformationForEmail.
            return newline + errorText.Replace("\r\n", "%0D%0A  ").Replace("&", "%26").Replace(Environment.NewLine, newline) + newline + ProductHelper.InformationForEmail;
        }
    }
}
