/*
 * Immutable notice pairing a task pane Guid with its new visibility: true when shown, false when
 * hidden.
 */
using System;

namespace Dorrilia.Integrations.Common.UI.Messages
{
    public readonly struct TaskPaneVisibilityChangedMessage
    {
        public TaskPaneVisibilityChangedMessage(Guid guid, bool isVisible)
        {
            Guid = guid;
            IsVisible = isVisible;
        }

        public Guid Guid { get; }

        public bool IsVisible { get; }
    }
}
