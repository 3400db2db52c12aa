/*
 * Class message carrying only the Guid of a connection, set once in the constructor.
 */
using System;

namespace Dorrilia.Integrations.Common.UI.Messages
{
    public class OnConnectionsRemappedMessage
    {
        public OnConnectionsRemappedMessage(Guid connectionId)
        {
            ConnectionId = connectionId;
        }

        public Guid ConnectionId { get; }
    }
}
