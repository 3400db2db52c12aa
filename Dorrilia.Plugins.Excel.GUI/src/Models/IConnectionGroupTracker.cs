/*
 * Extends the sheet tracker with connection groups, kept by Guid in ConnectionGroups. A group and
 * its connections can be looked up either by the group id or by any one of its member connections.
 * Connections can be appended to or removed from a group, either given explicitly or reached
 * through the connection alone. The Try methods report the outcome with a bool, while the
 * AddOrUpdate methods return nothing.
 */
using System;
using System.Collections.Generic;
using Dorrilia.Plugins.Business.Connections;

namespace Dorrilia.Plugins.Excel.GUI.Models
{
    public interface IConnectionGroupTracker : IConnectionSheetTracker
    {
        IReadOnlyDictionary<Guid, IDorriliaGroupConnection> ConnectionGroups { get; }

        (IDorriliaGroupConnection connectionGroup, IEnumerable<DorriliaConnection> connections) GetGroupedConnectionsById(Guid groupID);
        (IDorriliaGroupConnection connectionGroup, IEnumerable<DorriliaConnection> connections) GetGroupedConnectionsByConnection(DorriliaConnection connection);

        bool TryAddGroup(IDorriliaGroupConnection connectionGroup, IEnumerable<DorriliaConnection> connections);
        bool TryUpdateGroup(IDorriliaGroupConnection connectionGroup);

        bool TryAppendConnection(IDorriliaGroupConnection connectionGroup, DorriliaConnection connection);

        bool TryAppendConnectionToGroup(DorriliaConnection connection);
        bool TryRemoveConnectionFromGroup(DorriliaConnection connection);
        bool TryRemoveConnectionFromGroup(IDorriliaGroupConnection connectionGroup, DorriliaConnection connection);

        void AddOrUpdate(IDorriliaGroupConnection connectionGroup, IEnumerable<DorriliaConnection> connections);
        void AddOrUpdateInGroup(DorriliaConnection connection);

        IEnumerable<IDorriliaGroupConnection> GetNonEmptyGroups();
    }
}
