using System;

namespace Dorrilia.Office.AddIn.Data.Events
{
    /// <summary>
    /// The message a message box showed (or, in test mode, would have shown) and its type.
    /// </summary>
    public class MessageDisplayedEventArgs : EventArgs
    {
        public MessageDisplayedEventArgs(FormMessageType messageType, string message)
        {
            MessageType = messageType;
            Message = message;
        }

        public FormMessageType MessageType { get; }

        public string Message { get; }
    }
}
