/*
 * Reports whether the what's new notification is present, as a flag fixed at construction.
 */
namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class WhatsNewNotificationChangedMessage
    {
        public bool HasNotification { get; }

        public WhatsNewNotificationChangedMessage(bool hasNotification)
        {
            HasNotification = hasNotification;
        }
    }
}
