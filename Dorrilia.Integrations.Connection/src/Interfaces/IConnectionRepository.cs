/*
 * Reads the connections held by a connection source of type T.
 */
#region Using Directives

using System.Collections.Generic;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces
{
    public interface IConnectionRepository<T>
    {
        IEnumerable<IConnection> GetConnections(T connectionSource);
    }
}
