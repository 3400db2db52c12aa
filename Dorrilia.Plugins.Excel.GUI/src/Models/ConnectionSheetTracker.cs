/*
 * Keeps an in-memory index of connections by sheet, their sheet metadata by connection Guid, and
 * groups of connections, and mirrors the connection count and active connection into a view model.
 * A connection is found by Guid in two steps: _connectionMetadata yields the sheet metadata, whose
 * SheetId keys _connections. Each group is stored twice, as an object in _groups and as a member
 * set in _groupsAndConnections, and group lookups need both entries. Group lookups return only
 * members whose SheetId is in the available-sheet set. Writes to the four dictionaries take _lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Models;

public class ConnectionSheetTracker : IConnectionGroupTracker, IConnectionMetadataProvider
{
    /// <summary>
    /// Keyed by sheet id, so each sheet holds at most one connection.
    /// </summary>
    private readonly ConcurrentDictionary<long, DorriliaConnection> _connections = new();
    /// <summary>
    /// Keyed by connection Guid; the value's SheetId points back into _connections.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, ISheetMetadata> _connectionMetadata = new();
    private readonly ConcurrentDictionary<Guid, IMultiSheetGrouping> _groups = new();
    /// <summary>
    /// Member sets compare elements with DorriliaConnectionComparer, not by reference; a set can be
    /// null when a group was added without connections.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, HashSet<DorriliaConnection>> _groupsAndConnections = new();

    /// <summary>
    /// SetAvailableSheetIds replaces this instance, so a set obtained earlier from
    /// GetAvailableSheets stops reflecting later replacements.
    /// </summary>
    private HashSet<long> _availableSheets = new();
    private readonly object _lock = new();

    public ConnectionSheetTracker()
    {
        ConnectionSheetTrackerViewModel = new ConnectionSheetTrackerViewModel();
        // WhenAnyValue also emits the current value on subscription, so ActiveConnectionId follows
        // ActiveConnection from the start and becomes null when it is null.
        ConnectionSheetTrackerViewModel.WhenAnyValue(c => c.ActiveConnection).Subscribe(c =>
        {
            ConnectionSheetTrackerViewModel.ActiveConnectionId = c?.Guid;
        });
    }

    public IEnumerable<IConnection> Connections => _connections.Values;

    public IMultiSheetGrouping? GetConnectionGrouping(Guid guid)
    {
        return _groups.TryGetValue(guid, out var group) ? group : null;
    }

    public void Clear()
    {
        // The available-sheet set is left as it is; ClearAvailableSheetTracker empties it.
        lock (_lock)
        {
            _connections.Clear();
            _connectionMetadata.Clear();
            _groups.Clear();
            _groupsAndConnections.Clear();
            ConnectionSheetTrackerViewModel.ConnectionCount = 0;
            ConnectionSheetTrackerViewModel.ActiveConnection = null;
        }
    }

    public DorriliaConnection? GetConnection(Guid connectionId)
    {
        // Returns null if either the Guid-to-metadata step or the SheetId-to-connection step
        // misses.
        return TryGetSheetMetaData(connectionId, out var sheetMetadata) ? GetConnection(sheetMetadata.SheetId) : null;
    }

    public bool TryGetSheetMetaData(Guid connectionId, out ISheetMetadata? sheetId) => _connectionMetadata.TryGetValue(connectionId, out sheetId);

    public bool TryGetSheetId(Guid connectionId, out long sheetID)
    {
        var found = _connectionMetadata.TryGetValue(connectionId, out var sheetId);

        if (found)
        {
            sheetID = sheetId.SheetId;

            return found;
        }

        // An unknown Guid gives sheetID 0, so callers must check the return value rather than the
        // id.
        sheetID = 0;

        return found;
    }

    public List<ISheetMetadata> TryGetAllSheetMetaData() => _connectionMetadata.Values.ToList();

    public bool TryGetConnection(long sheetId, out DorriliaConnection? connection) => _connections.TryGetValue(sheetId, out connection);

    public DorriliaConnection? GetConnection(long sheetId) => _connections.TryGetValue(sheetId, out var connection) ? connection : null;

    public bool TryAdd(ISheetMetadata sheetMetaData, DorriliaConnection? connection)
    {
        lock (_lock)
        {
            // The && short-circuits, so metadata is added only when the sheet had no connection
            // yet, and the count changes only if both adds succeed.
            var added = _connections.TryAdd(sheetMetaData.SheetId, connection) &&
                        _connectionMetadata.TryAdd(connection.Guid, sheetMetaData);

            if (added) ConnectionSheetTrackerViewModel.ConnectionCount = _connections.Count;

            return added;
        }
    }

    public void AddOrUpdate(ISheetMetadata sheetMetaData, DorriliaConnection? connection)
    {
        lock (_lock)
        {
            // Last write wins in both maps, and the count is refreshed every time.
            _connections.AddOrUpdate(sheetMetaData.SheetId, i => connection, (i, c) => connection);
            _connectionMetadata.AddOrUpdate(connection.Guid, sheetMetaData, (g, l) => sheetMetaData);
            ConnectionSheetTrackerViewModel.ConnectionCount = _connections.Count;
        }
    }

    public ConnectionSheetTrackerViewModel ConnectionSheetTrackerViewModel { get; }

    /// <summary>
    /// Each call wraps the live _groups, so the returned view reflects later changes.
    /// </summary>
    public IReadOnlyDictionary<Guid, IMultiSheetGrouping> ConnectionGroups => new ReadOnlyDictionary<Guid, IMultiSheetGrouping>(_groups);

    #region IConnectionGroupTracker fulfilment
    public (IMultiSheetGrouping? connectionGroup, IEnumerable<DorriliaConnection>? connections) GetGroupedConnectionsById(Guid groupId)
    {
        // The result is a snapshot array filtered by available sheets; a group stored with a null
        // set yields (group, null), and an unknown id yields (null, null).
        if (_groups.TryGetValue(groupId, out var group) && _groupsAndConnections.TryGetValue(group.Id, out var connections))
            return (group, connections
                ?.Where(c => GetAvailableSheets().Contains(c.SheetId))
                .ToArray());

        return (null, null);
    }

    public (IMultiSheetGrouping? connectionGroup, IEnumerable<DorriliaConnection>? connections) GetGroupedConnectionsByConnection(DorriliaConnection connection)
    {
        if (!connection.GroupId.HasValue) return (null, null);

        //we want to get the connections for a group

        if (_groups.TryGetValue(connection.GroupId.Value, out var group) &&
            _groupsAndConnections.TryGetValue(group.Id, out var connections))
            return (group, connections
                ?.Where(c => GetAvailableSheets().Contains(c.SheetId))
                .ToArray());

        return (null, null);
    }

    public bool TryAddGroup(IMultiSheetGrouping connectionGroup, IEnumerable<DorriliaConnection>? connections)
    {
        lock (_lock)
        {
            return _groups.TryAdd(connectionGroup.Id, connectionGroup) &&
                   _groupsAndConnections.TryAdd(connectionGroup.Id, connections?.ToHashSet(new DorriliaConnectionComparer()));
        }
    }

    public bool TryAppendConnection(IMultiSheetGrouping connectionGroup, DorriliaConnection connection)
    {
        lock (_lock)
        {
            if (_groups.ContainsKey(connectionGroup.Id) && _groupsAndConnections.ContainsKey(connectionGroup.Id))
            {
                var connectionList = _groupsAndConnections[connectionGroup.Id];

                if (connectionList == null)
                {
                    connectionList = new HashSet<DorriliaConnection>(new DorriliaConnectionComparer()){ connection };
                }
                else
                {
                    // Remove then Add swaps in the new instance, because HashSet.Add keeps an
                    // existing equal element and would otherwise leave the old object in place.
                    connectionList.Remove(connection);
                    connectionList.Add(connection);
                }

                _groupsAndConnections[connectionGroup.Id] = connectionList;
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Looks the group up through GetGroupedConnectionsById. If the group is unknown, it returns
    /// false.
    /// </summary>
    public bool TryAppendConnectionToGroup(DorriliaConnection connection)
    {
        if (!connection.GroupId.HasValue) return false;

        lock (_lock)
        {
            // Only the group is used here. The monitor on _lock is reentrant, so the nested call
            // can lock it again on the same thread.
            var (group, _) = GetGroupedConnectionsById(connection.GroupId.Value);

            if (group == null) return false;

            return TryAppendConnection(group, connection);
        }
    }

    public bool TryRemoveConnectionFromGroup(IMultiSheetGrouping connectionGroup, DorriliaConnection connection)
    {
        lock (_lock)
        {
            if (_groups.ContainsKey(connectionGroup.Id) && _groupsAndConnections.ContainsKey(connectionGroup.Id))
            {
                var connectionList = _groupsAndConnections[connectionGroup.Id];

                // A null set is skipped, yet the method still returns true because the group is
                // known.
                connectionList?.Remove(connection);

                _groupsAndConnections[connectionGroup.Id] = connectionList;
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// If the connection's group id is not registered, it returns false.
    /// </summary>
    public bool TryRemoveConnectionFromGroup(DorriliaConnection connection)
    {
        if (!connection.GroupId.HasValue) return false;

        lock (_lock)
        {
            var (group, _) = GetGroupedConnectionsById(connection.GroupId.Value);

            if (group == null) return false;

            return TryRemoveConnectionFromGroup(group, connection);
        }
    }

    public bool TryRemoveConnectionFromSheet(IConnection connection)
    {
        lock (_lock)
        {
            if (_connectionMetadata.ContainsKey(connection.Guid))
            {
                var sheetMetaData = _connectionMetadata[connection.Guid];

                // Returns true only when both the sheet entry and the metadata entry are removed;
                // if the sheet holds no connection, the metadata stays.
                if (sheetMetaData != null)
                    if (_connections.ContainsKey(sheetMetaData.SheetId) &&
                        _connections.TryRemove(sheetMetaData.SheetId, out _))
                        return _connectionMetadata.TryRemove(connection.Guid, out _);
            }
        }

        return false;
    }

    public void AddOrUpdateInSheets(DorriliaConnection connection)
    {
        lock (_lock)
        {
            // Does nothing when the Guid has no metadata; otherwise stores the connection under
            // the recorded sheet id without refreshing ConnectionCount.
            if (_connectionMetadata.ContainsKey(connection.Guid))
            {
                var sheetMetaData = _connectionMetadata[connection.Guid];
                if (sheetMetaData != null)
                    if (_connections.ContainsKey(sheetMetaData.SheetId))
                        _connections[sheetMetaData.SheetId] = connection;
                    else
                        _connections.TryAdd(sheetMetaData.SheetId, connection);
            }
        }
    }

    public void AddOrUpdate(IMultiSheetGrouping connectionGroup, IEnumerable<DorriliaConnection> connections)
    {
        lock (_lock)
        {
            // The member set is replaced, not merged, after the comparer removes duplicates.
            var connectionList = connections.ToHashSet(new DorriliaConnectionComparer());

            _groups.AddOrUpdate(connectionGroup.Id, i => connectionGroup, (i, c) => connectionGroup);
            _groupsAndConnections.AddOrUpdate(connectionGroup.Id, connectionList, (g, l) => connectionList);
        }
    }

    public void AddOrUpdateInGroup(DorriliaConnection connection)
    {
        lock (_lock)
        {
            // Only the member set is touched; if the group id was never added to _groups, group
            // lookups still return (null, null).
            if (connection.GroupId.HasValue)
                _groupsAndConnections.AddOrUpdate(connection.GroupId.Value,
                    new HashSet<DorriliaConnection>(new DorriliaConnectionComparer()){ connection },
                    (g, l) =>
                    {
                        l.Remove(connection);
                        l.Add(connection);

                        return l;
                    });
        }
    }

    public bool TryUpdateGroup(IMultiSheetGrouping connectionGroup)
    {
        lock (_lock)
        {
            // Only the group object is swapped; its member set is kept.
            if (_groups.ContainsKey(connectionGroup.Id))
            {
                _groups[connectionGroup.Id] = connectionGroup;
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Evaluates eagerly. A group stored with a null connection set counts as empty.
    /// </summary>
    public IEnumerable<IMultiSheetGrouping> GetNonEmptyGroups()
    {
        return ConnectionGroups.Where(kvp =>
                _groupsAndConnections.ContainsKey(kvp.Key) &&
                _groupsAndConnections[kvp.Key]?.Any() == true)
            .Select(x => x.Value)
            .ToList();
    }
    #endregion

    public bool TryGetMetadata(Guid connectionId, out IConnectionMetadata? metaData)
    {
        var found = _connectionMetadata.TryGetValue(connectionId, out var connectionMetadata);
        metaData = connectionMetadata;
        return found;
    }

    public bool TrySetActiveSheet(long sheetId)
    {
        // A sheet qualifies if it has a connection or is listed as available. For example, sheet 7
        // with neither returns false and leaves ActiveSheetId unchanged.
        if (!_connections.ContainsKey(sheetId) && !_availableSheets.Contains(sheetId)) return false;
        ConnectionSheetTrackerViewModel.ActiveSheetId = sheetId;
        return true;
    }

    public HashSet<long> GetAvailableSheets()
    {
        // Returns the live set, not a copy, so changes made through it affect group filtering.
        return _availableSheets;
    }

    public bool TryAddAvailableSheetId(long sheetId)
    {
        // Returns false when the id was already present.
        return _availableSheets.Add(sheetId);
    }

    public void SetAvailableSheetIds(IEnumerable<long> sheetIds)
    {
        _availableSheets = sheetIds.ToHashSet();
    }

    public void ClearAvailableSheetTracker()
    {
        _availableSheets.Clear();
    }
}
