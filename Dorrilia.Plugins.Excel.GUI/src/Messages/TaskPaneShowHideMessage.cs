/*
 * Empty marker message requesting that the task pane be shown or hidden.
 */
namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class TaskPaneShowHideMessage
    {
    }
}
