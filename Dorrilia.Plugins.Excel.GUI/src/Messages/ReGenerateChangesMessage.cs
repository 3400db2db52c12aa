/*
 * Immutable value type carrying one connection Guid, set in the constructor and read-only
 * afterwards.
 */
using System;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public struct ReGenerateChangesMessage
    {
        public ReGenerateChangesMessage(Guid connectionId)
        {
            ConnectionId = connectionId;
        }

        public Guid ConnectionId { get; }
    }
}
