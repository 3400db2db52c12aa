/*
 * Immutable value carrying the Guid of the task pane that closed.
 */
using System;

namespace Dorrilia.Integrations.Common.UI.Messages
{
    public struct TaskPaneOnClosedMessage
    {
        public TaskPaneOnClosedMessage(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
    }
}
