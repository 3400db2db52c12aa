/*
 * Event data carrying a message text, a boolean result, a notification type and a view. Only the
 * constructor sets these values, because the setters are private, so handlers read them but cannot
 * change them.
 */
using System;
using Dorrilia.Office.Api.Common;
using Dorrilia.Office.ClientLibrary.Enums;

namespace Dorrilia.Office.AddIn.UI.WPF.Events
{
    public class ItemsLoadedEventArgs : EventArgs
    {
        public ItemsLoadedEventArgs(string messageText, bool result, NotificationTypes notificationType, View selectedView)
        {
            MessageText = messageText;
            Result = result;
            NotificationType = notificationType;
            SelectedView = selectedView;
        }
        
        public string MessageText { get; private set; }

        public bool Result { get; private set; }

        public NotificationTypes NotificationType { get; private set; }
        
        public View SelectedView { get; private set; }
    }
}
