/*
 * Lists which button sets a message box can offer the user.
 */
namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    public enum MessageBoxButton
    {
        OK,
        Cancel,
        OKCancel,
        YesNoCancel,
        YesNo
    }
}
