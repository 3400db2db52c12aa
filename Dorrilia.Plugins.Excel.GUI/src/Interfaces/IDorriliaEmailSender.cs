namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IDorriliaEmailSender
    {
        /// <summary>
        /// Try to Send an email using multiple attachments
        /// </summary>
        /// <param name="address">Mailto: Address</param>
        /// <param name="subject">The subject of the email</param>
        /// <param name="body">The body of the email</param>
        /// <param name="attachmentFileNames">Array of strings containing the full path and filename of each attachment</param>
        bool TrySendMail(string address, string subject, string body, string[] attachmentFileNames);
    }
}
