/*
 * Empty marker message requesting that the pivot and filter view close.
 */
namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class ClosePivotAndFilterViewMessage
    {
    }
}
