/*
 * Reports a workbook update notification state. Unlike the other notification flags, State can be
 * reassigned after construction.
 */
namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class WorkbookUpdateNotificationChangedMessage
    {
        public WorkbookUpdateNotificationChangedMessage(bool state)
        {
            State = state;
        }

        public bool State { get; set; }
    }
}
