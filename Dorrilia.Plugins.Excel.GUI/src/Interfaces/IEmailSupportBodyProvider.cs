/*
 * Generates the subject and body text of a support email.
 */
namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IEmailSupportBodyProvider
    {
        string GenerateEmailBody();
        string GenerateEmailSubject();
    }
}
