/*
 * Class message carrying a single IConnection, set in the constructor and exposed through a
 * read-only property.
 */
using Dorrilia.Integrations.Connection.Interfaces;

namespace Dorrilia.Integrations.Common.UI.Messages
{
    public class RemapConnectionsMessage
    {
        public RemapConnectionsMessage(IConnection connection)
        {
            Connection = connection;
        }

        public IConnection Connection { get; }
    }
}
