/*
 * Empty marker message announcing that a workbook has loaded.
 */
namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class OnWorkbookLoadedMessage
    {
    }
}
