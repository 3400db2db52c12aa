/*
 * Checks connections for unmapped ones: one method returns them, and the other only reports
 * whether any exist.
 */
#region Using Directives

using System.Collections.Generic;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces
{
    public interface IConnectionValidator
    {
        IEnumerable<IConnection> GetUnmappedConnection(IEnumerable<IConnection> connections);

        bool HasUnmappedConnections(IEnumerable<IConnection> connections);
    }
}
