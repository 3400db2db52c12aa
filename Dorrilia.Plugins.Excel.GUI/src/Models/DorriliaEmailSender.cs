/*
 * Opens a support email through the MAPI mail client by chaining recipient, subject, body and
 * attachments onto the injected MapiEmailBuilder, then building it and calling Show, and logs the
 * MapiReturnCode that comes back. An exception anywhere in that chain is logged and turned into a
 * false result instead of reaching the caller.
 */
using System;

using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Utils.Email;

using Dorrilia.Plugins.Logging.LoggingProxy;

namespace Dorrilia.Plugins.Excel.GUI.Models
{
    public class DorriliaEmailSender : IDorriliaEmailSender
    {
        private readonly ILoggingProxy _log;
        private readonly MapiEmailBuilder _emailBuilder;

        public DorriliaEmailSender(ILoggingFactory<DorriliaEmailSender> loggingFactory, MapiEmailBuilder emailBuilder)
        {
            _log = loggingFactory.Create();
            _emailBuilder = emailBuilder;
        }

        /// <summary>
        /// attachmentFilenames defaults to null and is passed to AddAttachment as is.
        /// </summary>
        public bool TrySendMail(string address, string subject, string body, string[] attachmentFilenames = null)
        {
            try
            {
                MapiReturnCode mapiReturn = _emailBuilder.AddTo(address)
                                                         .SetSubject(subject)
                                                         .SetBody(body)
                                                         .AddAttachment(attachmentFilenames)
                                                         .Build()
                                                         .Show();

                _log.Info($"Attempted to contact Support with Mapi Client, result was {mapiReturn}", true);
                // USER_ABORTED also counts as success, so an abort returns true, while every other
                // code returns false.
                return mapiReturn == MapiReturnCode.SUCCESS_SUCCESS ||
                       mapiReturn == MapiReturnCode.USER_ABORTED;
            }
            catch (Exception ex)
            {
                _log.Error($"Failed to contact Support with Mapi Client, Exception was thrown, message was {ex.Message} ()", ex);
                return false;
            }
        }
    }
}
