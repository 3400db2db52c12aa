/*
 * Exposes a read-only flag telling whether there is a what's-new notification.
 */
namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    public interface IWhatsNewNotificationProvider
    {
        bool HasWhatsNewNotification { get; }
    }
}
