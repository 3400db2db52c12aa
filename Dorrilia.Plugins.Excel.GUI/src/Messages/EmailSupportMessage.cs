/*
 * Value-type ribbon message holding the parts of a support email: address, mailto value, subject,
 * body and attachment names. Because the last parameter is params, a call with no attachments
 * stores an empty array.
 */
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public struct EmailSupportMessage : IRibbonMessage
    {
        public EmailSupportMessage(string emailAddress, string mailtoAddress, string subject, string body, params string[] attachmentFileNames)
        {
            MailToAddress = mailtoAddress;
            Body = body;
            EmailAddress = emailAddress;
            Subject = subject;
            AttachmentFileNames = attachmentFileNames;
        }

        public string MailToAddress { get; }

        public string Body { get; }

        public string EmailAddress { get; }

        public string Subject { get; }
        public string[] AttachmentFileNames { get; }
    }
}
