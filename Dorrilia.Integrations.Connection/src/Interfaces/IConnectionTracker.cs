/*
 * Exposes the tracked connections and finds the multi-sheet grouping for a Guid.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces
{
    public interface IConnectionTracker
    {
        IEnumerable<IConnection> Connections { get; }

        IMultiSheetGrouping GetConnectionGrouping(Guid guid);
    }
}
