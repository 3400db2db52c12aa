/*
 * Cancel is -1 and Continue 1; a default value of 0 names neither.
 */
namespace Dorrilia.Plugins.Excel.GUI.Enumerations
{
    public enum WriteBackDialogButtons
    {
        Cancel = -1,
        Continue = 1
    }
}
