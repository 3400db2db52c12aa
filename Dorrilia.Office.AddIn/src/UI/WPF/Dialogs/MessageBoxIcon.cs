/*
 * The two icon kinds a message box can show: error and validation.
 */
namespace Dorrilia.Office.AddIn.UI.WPF.Dialogs
{
    public enum MessageBoxIcon
    {
        Error,
        Validation
    }
}
