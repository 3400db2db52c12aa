/*
 * Sends a network exception through AuthenticationHelper.ProcessFailedResponse. If that call
 * throws TicketTimeoutException, the timeout is logged, shown to the user in a timeout message
 * box, and the optional window is closed. If the call returns normally, the original error is
 * logged and rethrown. Any other exception it throws passes through unchanged.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using Dorrilia.Office.AddIn.Data;
using Dorrilia.Office.BusinessLibrary.Security.Authentication;
using Dorrilia.Office.ClientLibrary.Enums;
using Dorrilia.Office.Resources;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.PPTX.Modules;

namespace Dorrilia.Office.AddIn.UI.WPF.Helpers
{
    public static class NetworkHelper
    {
        private static ILoggingProxy _log = new LoggingFactory<LoggingProxy>().Create();

        public static void HandleNetworkError(Exception error, Window window = null)
        {   
            try
            {
                AuthenticationHelper.ProcessFailedResponse(error);
            }  
            catch (TicketTimeoutException timeoutException)
            {
                _log.Error(timeoutException.Message, timeoutException);
                OLDDorriliaMessageBox.Show(LocalisedResource.errorTimeoutMessage, LocalisedResource.errorTimeoutTitle, FormMessageType.TimeoutException, MessageBoxButtons.OK, DialogResult.None, null, NotificationTypes.Popup, null);
                
                if(window != null)
                {
                    window.Close();
                }
                
                // This return is the only path that ends without an exception reaching the caller.
                return;
            }
            
            _log.Error(string.Format("Unhandled network error: {0}", error.Message), error);
            throw error;
        }
    }
}
