/*
 * Event data telling listeners whether authentication succeeded, along with a title and message
 * describing the outcome.
 */
using System;

namespace Dorrilia.Office.BusinessLibrary.Events
{
    public class UserAuthenticatedEventArgs : EventArgs
    {
        public UserAuthenticatedEventArgs(bool result, string title, string message)
        {
            Result = result;
            Title = title;
            Message = message;
        }

        public bool Result { get; }

        public string Title { get; }

        public string Message { get; }
    }
}
