/*
 * Holds the single reducer for the add-in's connection state: given the previous state and a
 * dispatched action, it returns the state to keep. Actions are matched by type in one if/else
 * chain, and most branches rebuild the connection list by dropping the entry with the affected Id
 * and appending a replacement model. Many branches act only on the connection that
 * GetSelectedConnection returns, so they depend on SelectConnectionAction having set
 * SelectedConnectionId earlier. A few branches set properties directly on the stored connection
 * instead of building a new model or state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Addins.Excel.Dorrilia.Actions;
using Dorrilia.Addins.Excel.Connection.Actions;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Import.Conflict;
using Dorrilia.Addins.Excel.TaskPane.PageSelectors.Actions;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Connection {
    public static class ConnectionReducers {
        /// <summary>
        /// Starting state used whenever the reducer receives a null previous state: an empty
        /// connection list, an empty string and false. It is one static instance, so it is reused
        /// by every null-state call.
        /// </summary>
        public static ConnectionState InitialConnectionState = new ConnectionState(new List<ConnectionModel>(), "", false);

        public static Reducer<ConnectionState> ConnectionReducer = (previousState, action) => {
            // Falling back here means a null previous state is never dereferenced, and any action
            // type not matched below returns this state unchanged.
            var newState = previousState ?? InitialConnectionState;

            if (action is CreateConnectionAction createCtnAction) {
                var connection = createCtnAction.Connection;
                // A connection with a null Id is simply appended. With an Id, any stored entry
                // with the same Id is removed first, so re-creating Id "A" replaces it rather than
                // duplicating it. Union keeps the order of the first sequence and adds the new
                // model last, so a replaced connection moves to the end of the list.
                var connections = connection.Id == null ? newState.Connections.Union(new List<ConnectionModel> { connection }).ToList() :
                    newState.Connections.Where(x => x.Id != connection.Id).Union(new List<ConnectionModel> { connection }).ToList();
                newState = new ConnectionState(newState, new { Connections = connections, IsConnectionCreated = true });

            } else if (action is SelectConnectionAction slctCtnAction) {
                var selctedConnectionId = slctCtnAction.ConnectionId;
                // A null Id from the action is stored as an empty string, so SelectedConnectionId
                // stays non-null.
                newState = new ConnectionState(newState, new { SelectedConnectionId = selctedConnectionId ?? "" });

            } else if (action is ReloadConnectionMembersAction rldCtnMbrAction) {
                var connectionId = rldCtnMbrAction.ConnectionId;
                // Ids are compared with the static Equals, so a stored connection with a null Id
                // does not throw.
                var connection = newState.Connections.FirstOrDefault(c => object.Equals(c.Id, connectionId));
                if (connection != null) {
                    // Builds a new model from the found connection with only the three member
                    // dictionaries taken from the action; if no stored Id matches, the state is
                    // left as it was.
                    var newConnection = new ConnectionModel(connection, new {
                        MembersByDimensionId = rldCtnMbrAction.MbrsByDimId,
                        SelectedMembersByDimensionId = rldCtnMbrAction.SelectedMbrsByDimId,
                        SelectedPagesMemberByDimensionId = rldCtnMbrAction.SelectedPageMbrsByDimId });
                    var connections = newState.Connections.Where(x => x.Id != connection.Id).Union(new List<ConnectionModel> { newConnection }).ToList();
                    newState = new ConnectionState(newState, new { Connections = connections });
                }

            } else if (action is ReloadConnectionDimensionsAction reDimAction) {
                var connectionId = reDimAction.ConnectionId;
                var connection = newState.Connections.FirstOrDefault(c => object.Equals(c.Id, connectionId));
                if (connection != null) {
                    // These three assignments change the connection object already held in the
                    // list, and the list is then rebuilt with that same object moved to the end.
                    connection.RowDimensions = reDimAction.RowDimensions;
                    connection.ColumnDimensions = reDimAction.ColumnDimensions;
                    connection.PageDimensions = reDimAction.PageDimensions;

                    var connections = newState.Connections.Where(x => x.Id != connection.Id).Union(new List<ConnectionModel> { connection }).ToList();
                    newState = new ConnectionState(newState, new { Connections = connections });
                }

            } else if (action is SelectPageAction selPageAction) {
                var selectedConnection = newState.GetSelectedConnection();
                if (selectedConnection != null) {
                    var dimId = selPageAction.DimensionId;
                    // The page selection dictionary is copied first, so the write below goes into
                    // the copy handed to the new model.
                    var selPgMbrByDimId = selectedConnection.SelectedPagesMemberByDimensionId.ToDictionary(m => m.Key, m => m.Value);
                    // Picks the member whose Id equals the action's MemberId within the members of
                    // that dimension. A dimension Id missing from MembersByDimensionId throws
                    // KeyNotFoundException, and no matching member makes First throw
                    // InvalidOperationException.
                    selPgMbrByDimId[dimId] = selectedConnection.MembersByDimensionId[dimId].First(m => m.Id.Equals(selPageAction.MemberId));
                    // IsPageChanged is set to true together with the new page member.
                    var connections = newState.Connections.Where(x => x.Id != selectedConnection.Id).
                        Union(new List<ConnectionModel> {
                            new ConnectionModel(selectedConnection, new { SelectedPagesMemberByDimensionId = selPgMbrByDimId, IsPageChanged = true })
                        }).ToList();
                    newState = new ConnectionState(newState, new { Connections = connections });
                }

            } else if (action is ModifyStartingCellAction startingCellAction) {
                var selectedConnection = newState.GetSelectedConnection();
                if (selectedConnection != null) {
                    var connections = newState.Connections.Where(x => x.Id != selectedConnection.Id).
                        Union(new List<ConnectionModel> {
                            new ConnectionModel(selectedConnection, new { StartingCell = startingCellAction.StartingCell })
                        }).ToList();
                    newState = new ConnectionState(newState, new { Connections = connections });
                }

            } else if (action is ToggleFormatAction) {
                var selectedConnection = newState.GetSelectedConnection();
                if (selectedConnection != null) {
                    var displayState = selectedConnection.DisplayState;
                    // Flips Format; for example true becomes false. The new DisplayState is then
                    // assigned onto the selected connection object itself, and that object is put
                    // back at the end of the list.
                    var displayState2 = new DisplayState(displayState, new { Format = !selectedConnection.DisplayState.Format });
                    selectedConnection.DisplayState = displayState2;
                    var connections = newState.Connections.Where(x => x.Id != selectedConnection.Id).
                        Union(new List<ConnectionModel> {
                            selectedConnection
                        }).ToList();
                    newState = new ConnectionState(newState, new { Connections = connections });
                }
            } else if (action is ToggleFormulaAction) {
                var selectedConnection = newState.GetSelectedConnection();
                if (selectedConnection != null) {
                    var displayState = selectedConnection.DisplayState;
                    // Flips Formula in the same way as the Format branch above, but here a new
                    // ConnectionModel carries the new DisplayState instead of the stored one being
                    // changed.
                    var displayState2 = new DisplayState(displayState, new { Formula = !selectedConnection.DisplayState.Formula });
                    var connections = newState.Connections.Where(x => x.Id != selectedConnection.Id).
                        Union(new List<ConnectionModel> {
                            new ConnectionModel(selectedConnection, new { DisplayState = displayState2 })
                        }).ToList();
                    newState = new ConnectionState(newState, new { Connections = connections });
                }

            } else if (action is LoadConnections lcAction) {
                var connections = newState.Connections;
                // Adds each loaded connection whose Id is not yet present, compared with the
                // static Equals so null Ids match each other. With stored Ids A and B, loading B
                // and C adds only C. The check runs against the growing list, so a repeated Id
                // later in the loaded batch is skipped too.
                foreach (var connection in lcAction.Connections) {
                    if (!connections.Any(c => object.Equals(c.Id, connection.Id))) {
                        connections.Add(connection);
                    }
                }
                // Items are added to the existing Connections list, and the new state receives a
                // fresh copy of that list.
                newState = new ConnectionState(newState, new { Connections = connections.Select(c => c).ToList() });
            } else if (action is UpdateConflictAction updateConflictAction) {
                var conflicts = updateConflictAction.Conflicts;
                var selectedConnection = newState.GetSelectedConnection();
                // With no selected connection the conflicts are dropped and the state is returned
                // as it was.
                if (selectedConnection == null) {
                    return newState;
                }
                var connections = newState.Connections.Where(x => x.Id != selectedConnection.Id).
                    Union(new List<ConnectionModel> { new ConnectionModel(selectedConnection, new { Conflicts = conflicts }) }).ToList();
                newState = new ConnectionState(newState, new { Connections = connections });
            } else if (action is AcceptMineAction) {
                var selectedConnection = newState.GetSelectedConnection();
                // Clears conflicts by giving the selected connection an empty RangeProperty list.
                var connectionModel = new ConnectionModel(selectedConnection, new { Conflicts = new List<Import.Utils.Grid.Ranges.RangeProperty>() });
                if (selectedConnection == null) {
                    return newState;
                }
                var connections = newState.Connections.Where(x => x.Id != selectedConnection.Id).
                    Union(new List<ConnectionModel> { connectionModel}).ToList();
                newState = new ConnectionState(newState, new { Connections = connections });
            } else if (action is QueryDataFailedStaleMetadataAction stalesMetadataAction) {
                // The stale entries come from the query status carried by the failed-query action
                // and are stored on the selected connection.
                var stales = stalesMetadataAction.QueryStatus.Stales;
                var selectedConnection = newState.GetSelectedConnection();
                if (selectedConnection == null) {
                    return newState;
                }
                var connections = newState.Connections.Where(x => x.Id != selectedConnection.Id).
                    Union(new List<ConnectionModel> { new ConnectionModel(selectedConnection, new { Stales = stales }) }).ToList();
                newState = new ConnectionState(newState, new { Connections = connections });
            } else if (action is InsertRowLabelsAction insertRowLabelsAction) {
                var rowLabels = insertRowLabelsAction.RowLabels;
                var selectedConnection = newState.GetSelectedConnection();
                if (selectedConnection == null) {
                    return newState;
                }
                // This branch and the two label branches after it set a property on the stored
                // connection object and keep the same ConnectionState instance instead of building
                // a new one.
                selectedConnection.NewRowLabels = rowLabels;
            } else if (action is InsertColumnLabelsAction insertColumnLabelsAction) {
                var colLabels = insertColumnLabelsAction.ColumnLabels;
                var selectedConnection = newState.GetSelectedConnection();
                if (selectedConnection == null) {
                    return newState;
                }
                selectedConnection.NewColumnLabels = colLabels;
            } else if (action is DeleteRowLabelsAction delRowLabelsAction) {
                var rowLabels = delRowLabelsAction.RowLabels;
                var selectedConnection = newState.GetSelectedConnection();
                if (selectedConnection == null) {
                    return newState;
                }
                selectedConnection.DeletedRowLabels = rowLabels;
            } else if (action is ModulePermissionAction modulePermissionAction) {
                // Only the HasAccess flag changes; connections and selection are left as they
                // were.
                newState = new ConnectionState(newState, new { HasAccess = modulePermissionAction.HasAccess });
            } else if (action is SynchronizeEndAction) {
                var selectedConnection = newState.GetSelectedConnection();
                if (selectedConnection == null) {
                    return newState;
                }
                // Ends a synchronization by resetting all four label lists on the selected
                // connection to new empty lists, including DeletedColumnLabels, which no other
                // branch here sets.
                selectedConnection.DeletedRowLabels = new List<Import.Utils.MemberHashedValuesEnumerable>();
                selectedConnection.DeletedColumnLabels = new List<Import.Utils.MemberHashedValuesEnumerable>();
                selectedConnection.NewRowLabels = new List<Import.Utils.MemberHashedValuesEnumerable>();
                selectedConnection.NewColumnLabels = new List<Import.Utils.MemberHashedValuesEnumerable>();
            }
            return newState;
        };
    }
}
