/*
 * Immutable message carrying a pane key; TaskPaneFactoryBase shows that pane and ignores unknown
 * keys.
 */
using System;

namespace Dorrilia.Integrations.Common.UI.Messages
{
    public readonly struct ShowCustomTaskPaneMessage
    {
        public ShowCustomTaskPaneMessage(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
    }
}
