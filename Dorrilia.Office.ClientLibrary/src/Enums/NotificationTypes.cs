namespace Dorrilia.Office.ClientLibrary.Enums
{
    /// <summary>
    /// Enum to map notification types to the relative message boxes needed to display the notification
    /// </summary>
    public enum NotificationTypes
    {
        /// <summary>
        /// None is the default value, meaning no notification.
        /// </summary>
        None,
        Warning,
        Error,
        Success,
        Info,
        Information,
        ERROR,
        OK,
        NormalProgress,
        Complete,
        Popup,
        Information_Dark
    }
}
