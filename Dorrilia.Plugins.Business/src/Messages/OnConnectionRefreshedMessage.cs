/*
 * Message naming, by its Guid, the connection that was refreshed; it carries nothing else.
 */
using System;

namespace Dorrilia.Plugins.Business.Messages
{
    public struct OnConnectionRefreshedMessage
    {
        public OnConnectionRefreshedMessage(Guid connectionId)
        {
            ConnectionId = connectionId;
        }

        public Guid ConnectionId { get; }
    }
}
