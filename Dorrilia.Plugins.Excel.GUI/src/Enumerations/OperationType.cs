/*
 * Operation kinds; None is first, so it is the zero default.
 */
namespace Dorrilia.Plugins.Excel.GUI.Enumerations
{
    public enum OperationType
    {
        None,
        Refresh,
        CreateNew,
        Disconnect,
        GroupSync,
        RenameAndReposition
    }
}
