/*
 * Immutable message carrying a pane key; TaskPaneFactoryBase answers it by calling CloseTaskPane
 * with that key.
 */
using System;

namespace Dorrilia.Integrations.Common.UI.Messages
{
    public readonly struct CloseCustomTaskPaneMessage
    {
        public CloseCustomTaskPaneMessage(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
    }
}
