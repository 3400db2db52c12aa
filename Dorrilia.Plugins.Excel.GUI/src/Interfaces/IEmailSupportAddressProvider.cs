namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IEmailSupportAddressProvider
    {
        /// <summary>
        /// Email Address for support based on LocaleCode <see cref="MailtoAddress"/>
        /// </summary>
        string EmailAddress { get; }
        
        /// <summary>
        /// Mailto: Email Address for support based on LocaleCode
        /// </summary>
        string MailtoAddress { get; }
        
        /// <summary>
        /// Support Partner or Regular email support
        /// </summary>
        string Recipient { get; }
    }
}
