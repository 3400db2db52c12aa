/*
 * Sends a support email through a MAPI mail client by chaining recipient, subject, body and
 * attachments onto an injected builder, then showing the built message. It logs the client's
 * return code and reduces it to a boolean. Two small classes carry status, code and message text
 * for login and logout outcomes.
 */
using System;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Utils.Email;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Classes
{
    public class LogoutEndMessage
    {
        public string Status { get; set; }
        public string Message { get; set; }
    }

    public class LoginEndMessage
    {
        public string Status { get; set; }
        public string Code { get; set; }
        public string Message { get; set; }
    }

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
        /// Returns true on SUCCESS or USER_ABORTED, so a user cancelling the mail window still
        /// counts as handled. Any other code returns false, and a thrown exception is logged and
        /// also yields false.
        /// </summary>
        public bool TrySendMail(string address, string subject, string body, string[] attachmentFileNames = null)
        {
            try
            {
                // Every call chains onto the same builder instance, injected once and held for
                // this sender's lifetime.
                var result = _emailBuilder
                    .AddTo(address)
                    .SetSubject(subject)
                    .SetBody(body)
                    .AddAttachment(attachmentFileNames)
                    .Build()
                    .Show();

                _log.Info($"Attempted to contact Support with Mapi Client, result was {result}", true);
                return result == MapiReturnCode.SUCCESS || result == MapiReturnCode.USER_ABORTED;
            }
            catch (Exception ex)
            {
                _log.Error($@"Failed to contact Support with Mapi Client, Exception was thrown, message was {ex.Message} ()", ex);
                return false;
            }
        }
    }
}
