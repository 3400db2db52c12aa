/*
 * Reports whether the check-for-updates notification is present, as a flag fixed at construction.
 */
namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class CheckForUpdatesNotificationChangedMessage
    {
        public bool HasNotification { get; }

        public CheckForUpdatesNotificationChangedMessage(bool hasNotification)
        {
            HasNotification = hasNotification;
        }
    }
}
