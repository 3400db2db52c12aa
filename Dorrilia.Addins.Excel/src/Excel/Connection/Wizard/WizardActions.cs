using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorrilia.Addins.Excel.Classes;
using Dorrilia.Addins.Excel.Connection.Actions;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Connection.Wizard.States;
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Import.Utils;
using Dorrilia.Addins.Excel.Import.Utils.Api;
using Dorrilia.Addins.Excel.Interfaces;
using Dorrilia.Addins.Excel.States;
using Quatavio.Service.Client.BModel;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Connection.Wizard {
	public static class WizardActions {
        private class Node {
            public Node Parent { get; set; }
            public DimensionMember AssociatedObject { get; set; }
            public List<Node> Children = new List<Node>();
        }

        /// <summary>
        /// The next step action.
        /// </summary>
        /// <returns>The next step action.</returns>
        public static NextStepAction NextStep() => new NextStepAction();

        /// <summary>
        /// The previous step action.
        /// </summary>
        /// <returns>The previous step action.</returns>
        public static PreviousStepAction PreviousStep() => new PreviousStepAction();

        /// <summary>
        /// The cancel action.
        /// </summary>
        /// <returns>The cancel action.</returns>
        public static CancelAction Cancel() => new CancelAction();

        /// <summary>
        /// The hide warning action.
        /// </summary>
        /// <returns>The hide warning action.</returns>
        public static HideWarningAction HideWarning() => new HideWarningAction();

        /// <summary>
        /// Conditionally dispatches the CreateConnection or CreatePivotedConnection action depending on whether the connection has been pivoted.
        /// </summary>
        /// <returns>The pivoted action resolver action.</returns>
        public static AsyncAction<AppState> Finish() => new AsyncAction<AppState>((dispatch, getState) => {
            var wizardState = getState().Wizard;
            // An empty ConnectionId means a new connection; otherwise the wizard is editing an
            // existing one.
            var isCreate = string.IsNullOrEmpty(wizardState.ConnectionId);
            // Members are reordered so that descendants come before their ancestors before the
            // connection is built.
            var orderedSelectedMembersByDimensionId = ReOrderSelectedMembers(wizardState.Filter.SelectedMembersByDimensionId);

            var createConnAction = ConnectionActions.CreateConnection(
                wizardState.ConnectionId,
                wizardState.Connect.Name,
                wizardState.Connect.WorkspaceId,
                wizardState.Connect.ModelId,
                wizardState.Connect.ModuleId,
                wizardState.Connect.StartingCell,
                wizardState.Select.RowDimensions,
                wizardState.Select.ColumnDimensions,
                wizardState.Select.PageDimensions,
                wizardState.Filter.ExternalDimensions ?? new List<Dimension>(),
                wizardState.Filter.ExternalMembersByDimensionId ?? new Dictionary<long, List<DimensionMember>>(),
                wizardState.Filter.MembersByDimensionId,
                orderedSelectedMembersByDimensionId,
                wizardState.Select.Format,
                wizardState.Select.Formula,
                wizardState.Select.Sheets,
                null);

            // When created a new connection, import instantly (as before)
            if (isCreate)
                return RunInitialImport(dispatch, createConnAction);
            // Otherwise, if it is an existing connection
            else {
                // Retrieve the edited connection
                var oldConnection = getState().Connection.Connections.FirstOrDefault(x => object.Equals(x.Id, wizardState.ConnectionId));
                // Call additional logic for checking changes in connection
                return RunSecondaryImports(dispatch, createConnAction, oldConnection);
            }

        });
        
        /// <summary>
        /// Completes the ConnectionWizard without existing state.
        /// Used specifically for repairing connections.
        /// </summary>
        /// <param name="vm">Connection to create.</param>
        /// <param name="connectionId">Connection GUID.</param>
        /// <returns>The connection wizard finisher.</returns>
        public static AsyncAction<AppState> ConnectionWizardFinished(IDorriliaSheetConnection vm, string connectionId = null) => new AsyncAction<AppState>((dispatch, getState) => {
            var createConnAction = ConnectionActions.CreateConnection(
                connectionId,
                vm.Name,
                vm.WorkspaceId,
                vm.ModelId,
                vm.ModuleId,
                vm.StartingCell,
                vm.RowDimensions,
                vm.ColumnDimensions,
                vm.PageDimensions,
                vm.ExternalDimensions,
                vm.ExternalMembersByDimensionId,
                vm.MembersByDimensionId,
                ReOrderSelectedMembers(vm.SelectedMembersByDimensionId),
                vm.Format,
                vm.Formula,
                vm.Sheets,
                vm.ServerUrl);

            if (string.IsNullOrEmpty(connectionId))
                return WizardActions.RunInitialImport(dispatch, createConnAction);
            else {
                var oldConnection = getState().Connection.Connections.FirstOrDefault(x => object.Equals(x.Id, connectionId));
                return WizardActions.RunSecondaryImports(dispatch, createConnAction, oldConnection);
            }
        });

        public static Task RunInitialImport(Dispatcher dispatch, CreateConnectionAction createConnAction) {
            dispatch(createConnAction);
            // The flag is true for an initial import and false for the secondary path in
            // RunSecondaryImports.
            dispatch(new ConnectionCreatedAction(createConnAction.Connection.Id, true));
            dispatch(new FinishAction());
            // Returns null instead of a Task; callers must not await the result.
            return null;
        }

        public static Task RunSecondaryImports(Dispatcher dispatch, CreateConnectionAction createConnAction, ConnectionModel oldConnection) {
            if (oldConnection != null) {
                var editedConnection = createConnAction.Connection;

                // See if any axis have been moved; if so, dispatch CreatePivotedConnections instead
                if (ConnectionHasPivoted(oldConnection, editedConnection)) {
                    // FinishAction is dispatched before the pivot action, so the wizard closes
                    // first and the pivot is handled separately. FinishPivoted later reads the
                    // stored action from Wizard.Warning.
                    dispatch(new FinishAction());
                    dispatch(new CreatePivotedConnectionAction(createConnAction));
                    return null;
                }

                // Update dim ordering assuming it has changed
                oldConnection.RowDimensions = editedConnection.RowDimensions;
                oldConnection.ColumnDimensions = editedConnection.ColumnDimensions;

                // Check persist: If any new (row OR column) members are added, get hashes of new labels and store them
                var checkNewFile = ConnectionHasNewMembers(oldConnection, editedConnection);
                var newRowMemberIdsByDimension = checkNewFile.Item1;
                var newColumnMemberIdsByDimension = checkNewFile.Item2;
                var diffQueryRow = checkNewFile.Item3;
                var diffQueryCol = checkNewFile.Item4;
                if (diffQueryRow || diffQueryCol) {
                    // Both label lists are recomputed when either flag is set. The axis with no
                    // additions simply yields an empty list.
                    editedConnection.NewRowLabels = GetNewRowLabels(newRowMemberIdsByDimension, editedConnection);
                    editedConnection.NewColumnLabels = GetNewColumnLabels(newColumnMemberIdsByDimension, editedConnection);
                }

                // Check postRemoveFromFile
                var checkRemoves = ConnectionHasDeletedMembers(oldConnection, editedConnection);
                var deletedRowMemberIdsByDimension = checkRemoves.Item1;
                var deletedColMemberIdsByDimension = checkRemoves.Item2;
                var remRowDiff = checkRemoves.Item3;
                var remColDiff = checkRemoves.Item4;
                if (remRowDiff || remColDiff) {
                    // Deleted labels are built from the old connection's selections, since the
                    // removed members no longer exist in the edited one.
                    editedConnection.DeletedRowLabels = GetDeletedRowLabels(oldConnection, deletedRowMemberIdsByDimension);
                    editedConnection.DeletedColumnLabels = GetDeletedColumnLabels(oldConnection, deletedColMemberIdsByDimension);
                }
                // The connection action is dispatched only after the new and deleted labels have
                // been attached to editedConnection. The import that follows can then read them
                // from the connection.
                dispatch(createConnAction);
                dispatch(new ConnectionCreatedAction(editedConnection.Id, false));
                dispatch(new FinishAction());
            }
            // When the old connection is not found, nothing is dispatched and the wizard stays
            // open. Callers must tolerate a null Task, which every path here returns.
            return null;
        }

        /// <summary>
        /// If any axis have pivoted, run initial import instead of secondary imports.
        /// </summary>
        /// <returns>The initial import action if axis have switched.</returns>
        public static AsyncAction<AppState> FinishPivoted() => new AsyncAction<AppState>((dispatch, getState) => {
            var wizardState = getState().Wizard;
            var connection = getState().Connection.GetSelectedConnection();
            var createConnAction = wizardState.Warning.CreateConnectionAction;
            // If there is a pivot, clean connection sheet range and do initial import
            dispatch(GridActions.CleanConnectionSheetsRanges(connection));
            return RunInitialImport(dispatch, createConnAction);
        });

        #region Secondary import checker methods
        /// <summary>
        /// The purpose of this method is to determine if a connection HAS a different assignment of row, column or page dimensions (i.e. pivoted).
        /// Row and column dimensions must match in count and order; page dimensions must contain the same dimensions.
        /// </summary>
        /// <param name="oldConn">The connection model representing the original configuration</param>
        /// <param name="newConn">The connection model representing the new configuration, built from WizardState</param>
        /// <returns>true if any configuration of rows, columns or pages has changed</returns>
        private static bool ConnectionHasPivoted(ConnectionModel oldConn, ConnectionModel newConn) {
            var oldRowDimIds = oldConn.RowDimensionIds;
            var newRowDimIds = newConn.RowDimensionIds;
            // Rows must match in count, membership and position; any difference, including a
            // simple reorder, counts as a pivot.
            if (oldRowDimIds.Count != newRowDimIds.Count)
                return true;
            else {
                if (ContainsAllDims(oldRowDimIds, newRowDimIds)) {
                    for (var i = 0; i < oldRowDimIds.Count; i++) {
                        // This position check runs only after the set check has passed, so it
                        // catches reorders of the same dimensions.
                        if (oldRowDimIds[i] != newRowDimIds[i]) {
                            return true;
                        }
                    }
                } else {
                    return true;
                }
            }

            var oldColDimIds = oldConn.ColumnDimensionIds;
            var newColDimIds = newConn.ColumnDimensionIds;
            if (oldColDimIds.Count != newColDimIds.Count)
                return true;
            else {
                if (ContainsAllDims(oldColDimIds, newColDimIds)) {
                    for (var i = 0; i < oldColDimIds.Count; i++) {
                        if (oldColDimIds[i] != newColDimIds[i]) {
                            return true;
                        }
                    }
                } else {
                    return true;
                }
            }

            var oldPageDimIds = oldConn.PageDimensionIds;
            var newPageDimIds = newConn.PageDimensionIds;
            // Pages are compared as a set only, so reordering page dimensions is not treated as a
            // pivot.
            if (!ContainsAllDims(oldPageDimIds, newPageDimIds)) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares two lists to see if they contain the same dimensions.
        /// </summary>
        /// <param name="a">A</param>
        /// <param name="b">B</param>
        /// <returns>true if they contain equal dimensions otherwise false</returns>
        public static bool ContainsAllDims(List<long> a, List<long> b) {
            // Count equality plus "nothing in b is missing from a" means the same set of ids,
            // ignoring order. Except compares distinct values, so [1,1,2] and [1,2,2] still count
            // as equal.
            return a.Count == b.Count && !b.Except(a).Any();
        }

        /// <summary>
        /// Compares two lists to see if they contain the same dimensions.
        /// </summary>
        /// <param name="a">A</param>
        /// <param name="b">B</param>
        /// <param name="isCheckOldAndNewTimeDims">A flag to determine whether you need to check for the presence of old and new time dimensions in the original lists</param>
        /// <returns>true if they contain equal dimensions otherwise false</returns>
        public static bool ContainsAllDims(List<long> a, List<long> b, bool isCheckOldAndNewTimeDims) {
            if (isCheckOldAndNewTimeDims) {
                // This uses the same count-and-set test, but compares ids through
                // DimensionsIdComparerOldNewTime instead of plain equality.
                return a.Count == b.Count
                    && !b.Except(a, new DimensionsIdComparerOldNewTime())
                        .Any();
            } else {
                return ContainsAllDims(a, b);
            }
        }

        /// <summary>
        /// The purpose of this method is to compute the difference of the edited connection from the old connection.
        ///	If any of the queries differ, return true for that connection, indicating that post filtering will be necessary.
        ///	If not, return false, indicating that data can be reused from post0 and post1.
        ///	This code uses Except() for members by dimension.
        /// </summary>
        /// <param name="oldConn">The connection model representing the original configuration</param>
        /// <param name="newConn">The connection model representing the new configuration, built from WizardState</param>
        /// <returns>a tuple containing dictionaries & boolean flags (true if there were NEW members added)</returns>
        private static Tuple<Dictionary<Dimension, List<long>>, Dictionary<Dimension, List<long>>, bool, bool> ConnectionHasNewMembers(ConnectionModel oldConn, ConnectionModel newConn) {
            var diffRow = false;
            var diffCol = false;

            // Check rows
            var rowDims = oldConn.RowDimensions;
            var newRowMemberIdsByDimension = new Dictionary<Dimension, List<long>>();
            for (var i = 0; i < rowDims.Count; ++i) {
                var dim = rowDims[i];
                // The indexer throws KeyNotFoundException if either connection has no
                // selected-member entry for a row dimension. Both connections must carry an entry
                // for every dimension in oldConn.RowDimensions.
                var oldRowMemberIds = oldConn.SelectedMemberIdsByDimensionId[dim.Id];
                // The dimension list comes from oldConn, but by this point RunSecondaryImports has
                // already copied the edited rows and columns onto it. Since no pivot was found,
                // the two lists hold the same ids in the same order.
                var newMemberIds = newConn.SelectedMemberIdsByDimensionId[dim.Id].Except(oldRowMemberIds).ToList();
                // The flag becomes true if any single dimension gained members. Every dimension is
                // still added to the dictionary, with an empty list when nothing changed.
                diffRow = diffRow || newMemberIds.Count > 0;
                newRowMemberIdsByDimension.Add(dim, newMemberIds);
            }

            // Check columns
            var columnDims = oldConn.ColumnDimensions;
            var newColumnMemberIdsByDimension = new Dictionary<Dimension, List<long>>();
            for (var i = 0; i < columnDims.Count; ++i) {
                var dim = columnDims[i];
                var oldColumnMemberIds = oldConn.SelectedMemberIdsByDimensionId[dim.Id];
                var newMemberIds = newConn.SelectedMemberIdsByDimensionId[dim.Id].Except(oldColumnMemberIds).ToList();
                diffCol = diffCol || newMemberIds.Count > 0;
                newColumnMemberIdsByDimension.Add(dim, newMemberIds);
            }

            return Tuple.Create(newRowMemberIdsByDimension, newColumnMemberIdsByDimension, diffRow, diffCol);
        }

        /// <summary>
        /// The purpose of this method is to compute the difference of the old connection from the edited connection.
        ///	If any of the queries differ, return true for that split, indicating that we need to remove the deleted members from 0 post.
        /// </summary>
        /// <param name="oldConn">The connection model representing the original configuration</param>
        /// <param name="newConn">The connection model representing the new configuration, built from WizardState</param>
        /// <returns>a tuple containing dictionaries & boolean flags (true if there were members removed)</returns>
        private static Tuple<Dictionary<Dimension, List<long>>, Dictionary<Dimension, List<long>>, bool, bool> ConnectionHasDeletedMembers(ConnectionModel oldConn, ConnectionModel newConn) {
            var diffRow = false;
            var diffCol = false;

            // Check rows
            var rowDims = oldConn.RowDimensions;
            var deletedRowMemberIdsByDimension = new Dictionary<Dimension, List<long>>();
            for (var i = 0; i < rowDims.Count; ++i) {
                var dim = rowDims[i];
                var oldRowMemberIds = oldConn.SelectedMemberIdsByDimensionId[dim.Id];
                var newRowMemberIds = newConn.SelectedMemberIdsByDimensionId[dim.Id];
                // The direction is reversed from ConnectionHasNewMembers: old minus new gives the
                // members that were deselected.
                var deletedMemberIds = oldRowMemberIds.Except(newRowMemberIds).ToList();
                diffRow = diffRow || deletedMemberIds.Count > 0;
                deletedRowMemberIdsByDimension.Add(dim, deletedMemberIds);
            }

            // Check columns
            var columnDims = oldConn.ColumnDimensions;
            var deletedColumnMemberIdsByDimension = new Dictionary<Dimension, List<long>>();
            for (var i = 0; i < columnDims.Count; ++i) {
                var dim = columnDims[i];
                var oldColumnMemberIds = oldConn.SelectedMemberIdsByDimensionId[dim.Id];
                var newColumnMemberIds = newConn.SelectedMemberIdsByDimensionId[dim.Id];
                var deletedMemberIds = oldColumnMemberIds.Except(newColumnMemberIds).ToList();
                diffCol = diffCol || deletedMemberIds.Count > 0;
                deletedColumnMemberIdsByDimension.Add(dim, deletedMemberIds);
            }

            return Tuple.Create(deletedRowMemberIdsByDimension, deletedColumnMemberIdsByDimension, diffRow, diffCol);
        }

        /// <summary>
        /// Computes the hashed labels of removed row labels in post0 -p0
        /// </summary>
        private static List<MemberHashedValuesEnumerable> GetDeletedRowLabels(ConnectionModel oldConnection, Dictionary<Dimension, List<long>> deletedMembersByDimension) {
            var deletedRowLabels = new List<MemberHashedValuesEnumerable>();

            List<long> deletedMemberIds = deletedMembersByDimension.SelectMany(d => d.Value).ToList();

            // must iterate through old dims to retrieve old labels
            var oldCartProdRows = QueryResultManager.GetCartesianProductDimWithOnlyMembersIds(oldConnection, oldConnection.RowDimensions);

            foreach (var colValue in oldCartProdRows) {
                var currMembers = colValue.Members;
                // A whole old combination counts as deleted as soon as one of its members was
                // removed in any dimension.
                if (currMembers.Select(x => x.Id).Intersect(deletedMemberIds).Any()) {
                    deletedRowLabels.Add(new MemberHashedValuesEnumerable(currMembers));
                }
            }
            return deletedRowLabels;
        }

        /// <summary>
        /// Computes the hashed labels of removed col labels in post0 -p0
        /// </summary>
        private static List<MemberHashedValuesEnumerable> GetDeletedColumnLabels(ConnectionModel oldConnection, Dictionary<Dimension, List<long>> deletedMembersByDimension) {
            var deletedColLabels = new List<MemberHashedValuesEnumerable>();

            List<long> deletedMemberIds = deletedMembersByDimension.SelectMany(d => d.Value).ToList();

            // must iterate through old dims to retrieve old labels
            var oldCartProdColumns = QueryResultManager.GetCartesianProductDimWithOnlyMembersIds(oldConnection, oldConnection.ColumnDimensions);
            foreach (var colValue in oldCartProdColumns) {
                var currMembers = colValue.Members;
                if (currMembers.Select(x => x.Id).Intersect(deletedMemberIds).Any()) {
                    deletedColLabels.Add(new MemberHashedValuesEnumerable(currMembers));
                }
            }
            return deletedColLabels;
        }

        /// <summary>
        /// Computes the hashed labels of new row labels in post0 + p0
        /// </summary>
        private static List<MemberHashedValuesEnumerable> GetNewRowLabels(Dictionary<Dimension, List<long>> newRowMemberIdsByDimension, ConnectionModel editedConnection) {
            var newRowLabels = new List<MemberHashedValuesEnumerable>();
            var newRowMemberIds = newRowMemberIdsByDimension.SelectMany(d => d.Value).ToList();

            // compute row indexes and pick only those where new row members intersect
            var cartRowDimensionMembers = QueryResultManager.GetCartesianProductDim(editedConnection, editedConnection.RowDimensions);
            // Indexes count every combination in the Cartesian product, including ones that are
            // not kept. A label therefore records its 1-based position in the full edited grid;
            // for example, the third combination gets index 3.
            int rowIndex = 1; // one indexed
            foreach (var rowValue in cartRowDimensionMembers) {
                var currMembers = rowValue.Members;
                // A combination is kept if any one of its members is new in any dimension.
                if (currMembers.Select(x => x.Id).Intersect(newRowMemberIds).Any()) {
                    var newRowValues = new MemberHashedValuesEnumerable(currMembers);
                    newRowValues.RowIndex = rowIndex;
                    newRowLabels.Add(newRowValues);
                }
                rowIndex = rowIndex + 1;
            }

            return newRowLabels;
        }

        /// <summary>
        /// Computes the hashed labels of new col labels in post0 + p0
        /// </summary>
        private static List<MemberHashedValuesEnumerable> GetNewColumnLabels(Dictionary<Dimension, List<long>> newColumnMemberIdsByDimension, ConnectionModel editedConnection) {
            var newColLabels = new List<MemberHashedValuesEnumerable>();
            var newColumnMemberIds = newColumnMemberIdsByDimension.SelectMany(d => d.Value).ToList();

            var cartColumnDimensionMembers = QueryResultManager.GetCartesianProductDim(editedConnection, editedConnection.ColumnDimensions);
            int colIndex = 1; // one indexed
            foreach (var colValue in cartColumnDimensionMembers) {
                var currMembers = colValue.Members;
                if (currMembers.Select(x => x.Id).Intersect(newColumnMemberIds).Any()) {
                    var newColValues = new MemberHashedValuesEnumerable(currMembers);
                    // Column labels reuse the RowIndex property to store their 1-based column
                    // position.
                    newColValues.RowIndex = colIndex;
                    newColLabels.Add(newColValues);
                }
                colIndex = colIndex + 1;
            }

            return newColLabels;
        }
        #endregion

        /// <summary>
        /// Reorders selected members by dimension ID depth first, so that descendant members always precede their ancestors.
        /// This function is here, instead of available in the DorriliaSheetConnection, because we maintain generic
        /// ordering in the Wizard state.
        /// </summary>
        private static IDictionary<long, List<DimensionMember>> ReOrderSelectedMembers(IDictionary<long, List<DimensionMember>> selectedMbrsByDimId) {
            // A new dictionary is built, so the input selection, which keeps the wizard's generic
            // order, is left unchanged.
            IDictionary<long, List<DimensionMember>> reordered = new Dictionary<long, List<DimensionMember>>();
            foreach (KeyValuePair<long, List<DimensionMember>> entry in selectedMbrsByDimId) {
                var dimId = entry.Key;
                var members = entry.Value;
                var root = new Node();
                foreach (var node in BuildTreeAndGetRoots(members)) {
                    root.Children.Add(node);
                }
                var resultList = new List<DimensionMember>();
                TraverseMemberHierarchyDepthFirst(root, resultList);
                reordered[dimId] = resultList;
            }
            return reordered;
        }

        // Build the child trees; return roots (those without parents) after populating
        // children lists so that we can perform DFS
        private static IEnumerable<Node> BuildTreeAndGetRoots(List<DimensionMember> actualObjects) {
            // Initialize the look up.
            var lookup = new Dictionary<string, Node>();
            actualObjects.ForEach(x => {
                var key = x.Id.ToString();
                if (!lookup.ContainsKey(key))
                    lookup.Add(key, new Node { AssociatedObject = x });
            });

            // Populate children lists
            foreach (var item in lookup.Values) {
                // A member with no parent id is a root; one whose parent is not among the selected
                // members also stays a root, because the lookup below fails and Parent is left
                // null.
                if (item.AssociatedObject.Parent == null)
                    continue;
                Node r;
                if (lookup.TryGetValue(item.AssociatedObject.Parent.ToString(), out r)) {
                    item.Parent = r;
                    r.Children.Add(item);
                    // Children are re-sorted by Ordinal after every insert, so sibling order
                    // follows Ordinal and not the order the members were selected in. Equal
                    // ordinals keep insertion order, because OrderBy is a stable sort.
                    r.Children = r.Children.OrderBy(m => m.AssociatedObject.Ordinal).ToList();
                }                    
			}
            // Roots come back in dictionary enumeration order, which follows first insertion here,
            // so top-level members keep their selection order and only nested members are sorted
            // by Ordinal.
            return lookup.Values.Where(x => x.Parent == null);
        }

        private static void TraverseMemberHierarchyDepthFirst(Node node, List<DimensionMember> members) {
            // Dim root doesn't hold an object
            foreach (var child in node.Children) {
                // Children are visited before being added, so every descendant is written ahead of
                // its ancestor. For example, a parent P with children A and B, where A has child
                // A1, yields A1, A, B, P.
                TraverseMemberHierarchyDepthFirst(child, members);
                // The synthetic root is never added itself; only its descendants are, because the
                // root node holds no member.
                members.Add(child.AssociatedObject);
            }
        }

        private static class Caster {
            private static Dictionary<Type, Func<IPivotObject, Dimension>> casts = new Dictionary<Type, Func<IPivotObject, Dimension>>();

            public static bool RegisterCaster<T>(Func<IPivotObject, Dimension> caster) where T : IPivotObject {
                if (casts.ContainsKey(typeof(T)))
                    return false;
                // Each type can be registered once; a second registration returns false and keeps
                // the first caster.
                casts.Add(typeof(T), (pivotObj) => caster(pivotObj));
                return true;
            }

            public static Dimension Cast(IPivotObject pivotObj) {
                // Lookup is by exact runtime type, so subclasses of registered types return null.
                if (!casts.ContainsKey(pivotObj.GetType()))
                    return null;
                return casts[pivotObj.GetType()](pivotObj);
            }
        }

        static WizardActions() {
            // The double cast through object compiles for any type but fails at run time unless
            // the object really is a Dimension.
            Caster.RegisterCaster<DimensionPivotObject>(x => (Dimension)(object)x);
            Caster.RegisterCaster<ModulePivotObject>(x => (Dimension)(object)x);
        }
    }
}
