/*
 * Immutable message holding one window Guid, set at construction and exposed read-only.
 */
using System;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class OnWorkbookClosedMessage
    {
        public OnWorkbookClosedMessage(Guid windowId)
        {
            WindowId = windowId;
        }

        public Guid WindowId { get; }
    }
}
