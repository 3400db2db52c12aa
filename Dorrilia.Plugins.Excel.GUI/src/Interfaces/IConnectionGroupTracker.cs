/*
 * Extends the sheet tracker with multi-sheet groups keyed by Guid, each owning a sequence of
 * connections. Lookups return the group together with its connections, found either by group id or
 * by a connection in that group. The Try methods report success as a bool, while the AddOrUpdate
 * methods return nothing.
 */
using System;
using System.Collections.Generic;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IConnectionGroupTracker : IConnectionSheetTracker
    {
        IReadOnlyDictionary<Guid, IMultiSheetGrouping> ConnectionGroups { get; }
        (IMultiSheetGrouping connectionGroup,  IEnumerable<DorriliaConnection> connections) GetGroupedConnectionsById(Guid groupId);
        (IMultiSheetGrouping connectionGroup,  IEnumerable<DorriliaConnection> connections) GetGroupedConnectionsByConnection(DorriliaConnection connection);
        bool TryAddGroup(IMultiSheetGrouping connectionGroup,  IEnumerable<DorriliaConnection> connections);
        bool TryUpdateGroup(IMultiSheetGrouping connectionGroup);
        bool TryAppendConnection(IMultiSheetGrouping connectionGroup, DorriliaConnection connection);
        /// <summary>
        /// The overloads taking only a connection leave the group to be found by the
        /// implementation, unlike those that name the group.
        /// </summary>
        bool TryAppendConnectionToGroup(DorriliaConnection connection);
        bool TryRemoveConnectionFromGroup(DorriliaConnection connection);
        bool TryRemoveConnectionFromGroup(IMultiSheetGrouping connectionGroup, DorriliaConnection connection);
        void AddOrUpdate(IMultiSheetGrouping connectionGroup, IEnumerable<DorriliaConnection> connections);
        void AddOrUpdateInGroup(DorriliaConnection connection);
        IEnumerable<IMultiSheetGrouping> GetNonEmptyGroups();
        /// <summary>Records the active sheet; false when the tracker knows no such sheet (neither connected nor available).</summary>
        bool TrySetActiveSheet(long sheetId);
    }
}
