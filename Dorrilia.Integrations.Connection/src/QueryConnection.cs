#region

using System;
using System.Collections.Generic;
using System.Linq;
using Dorrilia.CoreLib;
using Dorrilia.Integrations.Connection.Persistence;
using Dorrilia.Plugins.Data.Models;
using Newtonsoft.Json;

#endregion

namespace Dorrilia.Integrations.Connection
{
    /// <inheritdoc />
    /// <summary>
    ///     QUATAVIO Connection for connecting to Dorrilia.
    /// </summary>
    public class QueryConnection : DorriliaConnection
    {
        /// <inheritdoc />
        public override int MinimumDescriptionHeight => 3;

        /// <inheritdoc />
        [JsonIgnore]
        public override long ViewID
        {
            // The view ID follows the module ID, and assignments are ignored, so both values stay
            // the same.
            get => ModuleID;
            set { }
        }

        /// <inheritdoc />
        [JsonIgnore]
        public override string ViewName
        {
            // This connection type has no view name. Assigned values are discarded.
            get => null;
            set { }
        }

        /// <inheritdoc />
        public override long RowHeadersCount
        {
            get
            {
                // The header count is the product of the selected members per dimension. For
                // example, 3 selected months and 4 selected products give 12 header rows.
                var counts = RowDimensions?.Values?.Select(dimension => dimension.Count(member => member.IsSelected)).ToList();
                // With no row dimensions the count is 0, not the empty product of 1.
                if (counts == null || counts.Count == 0)
                    return 0;

                // The seed is 1L, so the product is a long. A dimension with no selected members
                // makes the whole count 0.
                return counts.Aggregate(1L, (x, y) => x * y);
            }
        }

        /// <inheritdoc />
        public override long ColumnHeadersCount
        {
            get
            {
                var counts = ColumnDimensions?.Values?.Select(dimension => dimension.Count(member => member.IsSelected)).ToList();
                if (counts == null || counts.Count == 0)
                    return 0;

                return counts.Aggregate(1L, (x, y) => x * y);
            }
        }

        private void CheckForColumnDimensionChanges(List<ConnectionChange> changes)
        {
            if (PersistentColumnData == null || ColumnDimensions == null)
                return;

            var persistentColumnMemberConns = PersistentColumnData.ToList();

            foreach (var colDim in ColumnDimensions)
            {
                var memberConnection = persistentColumnMemberConns.FirstOrDefault(x => x.Key == colDim.Key.ID);

                if (memberConnection == null)
                {
                    changes.Add(new ConnectionChange(Guid, ChangeType.ColumnDimensionAdded, colDim.Key.ID, colDim.Key.Name));
                    continue;
                }

                // Collect any new members during a member difference. We don't want to consider them in our member index check.
                HashSet<IDimensionMetaData> addedItems = new HashSet<IDimensionMetaData>();

                // if the dimension existed, check for changes on its members
                CompareMemberLists((change, memberId, member) =>
                {
                    changes.Add(new ConnectionChange(Guid, change, colDim.Key.ID, colDim.Key.Name, memberId, member));

                    // add new members that where added to the axis to a collection
                    if (change.HasFlag(ChangeType.IsSelected))
                        addedItems.Add(member);

                } , colDim.Value, memberConnection);

                // Ignore new members when checking for ordering difference
                CheckMemberOrder(member => changes.Add(new ConnectionChange(Guid, ChangeType.MemberHasBeenMoved, colDim.Key.ID, colDim.Key.Name, member.ID, member)), memberConnection.Where(x => x.Item2).Select(x => x.Item1), colDim.Value?.Where(x => !addedItems.Contains(x)));

                // Matched dimensions are removed here, so the loop below sees only persisted
                // dimensions that no longer exist on this axis.
                persistentColumnMemberConns.Remove(memberConnection);
            }

            // now only the onces left that don't exist anymore, should be the deleted
            persistentColumnMemberConns.ForEach(x => changes.Add(new ConnectionChange(Guid, RowDimensions.Any(d => d.Key.ID == x.Key) || PageDimensions.Any(d => d.Key.ID == x.Key) ? ChangeType.ColumnDimensionRemoved | ChangeType.ColumnDimensionUnavailable : ChangeType.ColumnDimensionRemoved, x.Key, string.Empty)));

            // Dimension order is compared only when both lists have the same length. Otherwise the
            // index comparison would go past the end of the shorter list.
            if (PersistentColumnData.Count() == ColumnDimensions.Count())
            {
                var persistDimList = PersistentColumnData.Select(d => d.Key).ToList();
                var quatavioDimList = ColumnDimensions.Keys.Select(d => d.ID).ToList();

                for (var i = 0; i < persistDimList.Count; i++)
                {
                    if (persistDimList[i] != quatavioDimList[i])
                    {
                        changes.Add(new ConnectionChange(Guid, ChangeType.ColumnOrderingChanged));
                        break;
                    }
                }
            }
        }

        private void CheckForRowDimensionChanges(List<ConnectionChange> changes)
        {
            if (PersistentRowData == null || RowDimensions == null)
                return;

            var persistentRowMemberConns = PersistentRowData.ToList();

            foreach (var rowDim in RowDimensions)
            {
                var memberConnection = persistentRowMemberConns.FirstOrDefault(x => x.Key == rowDim.Key.ID);

                if (memberConnection == null)
                {
                    changes.Add(new ConnectionChange(Guid, ChangeType.RowDimensionAdded, rowDim.Key.ID, rowDim.Key.Name));
                    continue;
                }

                // Collect any new members during a member difference. We don't want to consider them in our member index check.
                HashSet<IDimensionMetaData> addedItems = new HashSet<IDimensionMetaData>();

                // if the dimension existed, check for changes on its members
                CompareMemberLists((change, memberId, member)=>
                {
                    changes.Add(new ConnectionChange(Guid, change, rowDim.Key.ID, rowDim.Key.Name, memberId, member));

                    // add new members that where added to the axis to a collection
                    if (change.HasFlag(ChangeType.IsSelected))
                        addedItems.Add(member);

                }, rowDim.Value, memberConnection);

                // Ignore new members when checking for ordering difference
                CheckMemberOrder(member => changes.Add(new ConnectionChange(Guid, ChangeType.MemberHasBeenMoved, rowDim.Key.ID, rowDim.Key.Name, member.ID, member)), memberConnection?.Where(x => x.Item2)?.Select(x => x.Item1), rowDim.Value?.Where(x => !addedItems.Contains(x)));

                persistentRowMemberConns.Remove(memberConnection);
            }

            // now only the onces left that don't exist anymore, should be the deleted
            persistentRowMemberConns.ForEach(x => changes.Add(new ConnectionChange(Guid, ColumnDimensions.Any(d => d.Key.ID == x.Key) || PageDimensions.Any(d => d.Key.ID == x.Key) ? ChangeType.RowDimensionRemoved | ChangeType.RowDimensionUnavailable : ChangeType.RowDimensionRemoved, x.Key, string.Empty)));

            var persistDimList = PersistentRowData.Select(d => d.Key).ToList();
            var quatavioDimList = RowDimensions.Keys.Select(d => d.ID);

            // since we are not sure, that the users hasn't deleted a row dimension (that would mean, that we have changed row ordering) 
            if (persistDimList.Zip(quatavioDimList, (dataID, dimID) => dataID != dimID).FirstOrDefault(x => x))
                changes.Add(new ConnectionChange(Guid, ChangeType.RowOrderingChanged));
        }

        private void CheckForPageDimensionChanges(List<ConnectionChange> changes, IEnumerable<long> allPersistentDims)
        {
            if (PersistentPageData == null || PageDimensions == null)
                return;

            var persistentPageMemberConns = PersistentPageData.ToList();

            foreach (var pageDim in PageDimensions)
            {
                // get persistent dimData 
                var persPagMemConn = persistentPageMemberConns.FirstOrDefault(x => x.Key == pageDim.Key.ID);

                if (persPagMemConn == null)
                {
                    // A page dimension that was saved on the row or column axis was moved to
                    // pages, so it is reported as Added. One not saved on any axis is reported as
                    // IsNew.
                    if (allPersistentDims.Any(id => id == pageDim.Key.ID))
                        changes.Add(new ConnectionChange(Guid, ChangeType.PageDimensionAdded, pageDim.Key.ID, pageDim.Key.Name));
                    // page dim is completly new
                    else
                        changes.Add(new ConnectionChange(Guid, ChangeType.PageDimensionIsNew, pageDim.Key.ID, pageDim.Key.Name));
                    continue;
                }

                // For pages, the stored selected member ID is passed so that removing that member
                // is flagged as SelectedPageMemberRemoved.
                CompareMemberLists( (change, memberId,  member)=> changes.Add(new ConnectionChange(Guid, change, pageDim.Key.ID, pageDim.Key.Name, memberId, member)), pageDim.Value, persPagMemConn.ToList(), persPagMemConn.SelectedMemberId);

                // The active member map wins over the server's IsSelected flag. It is indexed by
                // persPagMemConn.Key, which equals pageDim.Key.ID because of the lookup above.
                var actPageMemberForDim = ActivePageMemberByDimID?.ContainsKey(pageDim.Key.ID) == true ? ActivePageMemberByDimID[persPagMemConn.Key] : pageDim.Value?.FirstOrDefault(x => x.IsSelected);
                // A null active member gives an ID of 0 (default). If a member is selected, that
                // does not match the stored ID, so the page selection is reported as changed.
                if (actPageMemberForDim?.ID != persPagMemConn.SelectedMemberId)
                    changes.Add(new ConnectionChange(Guid, ChangeType.SelectedPageMemberChanged, persPagMemConn.Key, persPagMemConn.DimensionName, actPageMemberForDim?.ID ?? default, actPageMemberForDim));


                persistentPageMemberConns.Remove(persPagMemConn);
            }

            // now only the onces left that don't exist anymore, should be the deleted
            persistentPageMemberConns.ForEach(x => changes.Add(new ConnectionChange(Guid, RowDimensions.Any(d => d.Key.ID == x.Key) || ColumnDimensions.Any(d => d.Key.ID == x.Key) ? ChangeType.PageDimensionRemoved | ChangeType.PageDimensionUnavailable : ChangeType.PageDimensionRemoved, x.Key, x.DimensionName)));
        }

        private static void CompareMemberLists(Action<ChangeType, long, IDimensionMetaData> addToChanges, IList<IDimensionMetaData> members, IEnumerable<(long, bool, int?, long?)> persistentMemberData, long ? selectedPageMemberId = null)
        {
            // If no members are available, all persisted members have been removed
            if (members == null || !members.Any())
            {
                // With no server members, every persisted member is reported as removed. The
                // stored selected page member is also flagged as SelectedPageMemberRemoved.
                foreach (var mFlag in persistentMemberData)
                    addToChanges((selectedPageMemberId.HasValue && selectedPageMemberId.Value == mFlag.Item1) ? ChangeType.MemberHasBeenRemoved | ChangeType.SelectedPageMemberRemoved :  ChangeType.MemberHasBeenRemoved, mFlag.Item1, null);
                return;
            }

            // Check to see if any member exists twice
            // In some edge cases this is a possibility that will cause issues, so the comparison is skipped.
            var mainDim = members.GroupBy(x => x.ID).Where(g => g.Count() > 1);
            if (mainDim != null && mainDim.Any())
                return;

            var mainDimDict = members.ToDictionary(x => x.ID, x => x);

            // first check if any keys that are in the persisted dimension don't exist anymore or are selected/deselected
            foreach (var mFlag in persistentMemberData)
            {
                // This member is persisted but no longer on the server, so it is reported as
                // removed and not checked for selection.
                if (!mainDimDict.ContainsKey(mFlag.Item1))
                {
                    addToChanges((selectedPageMemberId.HasValue && selectedPageMemberId.Value == mFlag.Item1) ? ChangeType.MemberHasBeenRemoved | ChangeType.SelectedPageMemberRemoved : ChangeType.MemberHasBeenRemoved, mFlag.Item1, null);
                    continue;
                }

                // element exists, so check if the selection was changed
                var member = mainDimDict[mFlag.Item1];
                if (mFlag.Item2 && member.IsSelected == false)
                    addToChanges(ChangeType.MemberHasBeenDeselected, member.ID, member);
                else if (!mFlag.Item2 && member.IsSelected)
                    addToChanges(ChangeType.MemberHasBeenSelected, member.ID, member);

                // remove member, when everything is handled, so after the loop only new members are left
                mainDimDict.Remove(mFlag.Item1);
            }

            // after handling the persitent members, check if any new are left and mark them as new
            foreach (var newMember in mainDimDict)
            {
                if (newMember.Value.IsSelected) addToChanges(ChangeType.MemberIsNewAndSelected, newMember.Value.ID, newMember.Value);
                else addToChanges(ChangeType.MemberIsNewAndNotSelected, newMember.Value.ID, newMember.Value);
            }
        }

        /// <summary>
        ///     Updates the selection state of the persisted row and column members to the members available on the sheet.
        /// </summary>
        /// <param name="rowMemberIdsOnSheet"></param>
        /// <param name="colMemberIdsOnSheet"></param>
        public void SyncConnectionWithAvailableSheetMembers(IEnumerable<long> rowMemberIdsOnSheet, IEnumerable<long> colMemberIdsOnSheet)
        {
            // ToHashSet throws when the ID sequence is null.
            var rowSheetHash = rowMemberIdsOnSheet.ToHashSet();
            // If there are no selected members on either axis, we will want to ignore reducing the data set size.
            if (PersistentRowData.All(r => r.Any(d => d.Item2)))
            {
                PersistentRowData = PersistentRowData
                        .Select(dimensionInfo =>
                            new Grouping<long, (long, bool, int?, long?)>(
                                dimensionInfo.Key,
                                dimensionInfo.Select(memberInfo =>
                                    (memberInfo.Item1,
                                     rowSheetHash.Contains(memberInfo.Item1),
                                     memberInfo.Item3,
                                     memberInfo.Item4))))
                        .ToList();
            }

            var colSheetHash = colMemberIdsOnSheet.ToHashSet();
            // This uses the same rule as the rows, checked separately, so one axis can be narrowed
            // while the other is left as it is.
            if (PersistentColumnData.All(r => r.Any(d => d.Item2)))
            {
                PersistentColumnData = PersistentColumnData
                        .Select(dimensionInfo =>
                            new Grouping<long, (long, bool, int?, long?)>(
                                dimensionInfo.Key,
                                dimensionInfo.Select(memberInfo =>
                                    (memberInfo.Item1,
                                     colSheetHash.Contains(memberInfo.Item1),
                                     memberInfo.Item3,
                                     memberInfo.Item4))))
                        .ToList();
            }
        }
        
        /// <summary>
        /// Verifies the order of a given dimension.
        /// </summary>
        /// <param name="addToChanges">Method to add the new dimension to the change report.</param>
        /// <param name="persistList">Persisted dimension that represents the sheet order.</param>
        /// <param name="quatavioList">Dimension returned by the Dorrilia endpoint.</param>
        public static void CheckMemberOrder(Action<IDimensionMetaData> addToChanges, IEnumerable<long> persistList, IEnumerable<IDimensionMetaData> quatavioList)
        {
            if (quatavioList == null)
                return;

            if (addToChanges == null)
                throw new ArgumentNullException(nameof(addToChanges));

            if (persistList == null)
                throw new ArgumentNullException(nameof(persistList));

            // The order check is skipped when a selected member ID appears more than once, as
            // CompareMemberLists does.
            if (quatavioList.Where(x => x.IsSelected).GroupBy(x => x.ID).Any(g => g.Count() > 1))
                return;

            // Only selected server members get an index, so positions count selected members only.
            // With server order A, B(unselected), C, the indexes are A=0, C=1.
            var anaDimSearch = quatavioList.Where(x => x.IsSelected).Select((item, index) => new {item, index}).ToDictionary(x => x.item.ID, x => (Index: (long)x.index, Dimension: x.item));

            // Find all continuous groups of the underlying Dorrilia Dimension that match the sheet.
            var anaDimconstruct = new LinkedList<LinkedList<(IDimensionMetaData, long)>>();
            foreach (var id in persistList)
            {
                if (!anaDimSearch.ContainsKey(id)) 
                    continue;

                var target = anaDimSearch[id];
                // A new run starts whenever the next sheet member is not directly after the
                // previous one in server order. Sheet order C, A, B with server indexes A=0, B=1,
                // C=2 gives the runs [C:2] and [A:0, B:1].
                if (anaDimconstruct.Count == 0 || (anaDimconstruct.Last.Value.Last.Value.Item2 != target.Index - 1))
                {
                    anaDimconstruct.AddLast(new LinkedList<(IDimensionMetaData, long)>());
                    anaDimconstruct.Last.Value.AddFirst((target.Dimension, target.Index));
                }
                else
                {
                    anaDimconstruct.Last.Value.AddLast((target.Dimension, target.Index));
                }
            }

            // Find groups that preceed the ones we already found.
            // Determine ambiguous results and continue to consider them to be part of the sheet.
            long lastfound = 0;
            // Each pass settles the run that starts at the next expected server index. The loop
            // ends with a single run left, and that run is treated as being in place.
            while (anaDimconstruct.Count > 1)
            {
                var knownCount = 0;

                var discardCandidates = Enumerable.Empty<LinkedListNode<LinkedList<(IDimensionMetaData, long)>>>();
                var node = anaDimconstruct.First;

                // This walks past runs that come before the expected index on the sheet. Those
                // runs sit ahead of where they belong, so they may be the moved members. The walk
                // stops at the last run even if that run does not start at the expected index.
                while (node.Value.First.Value.Item2 != lastfound && node.Next != null)
                {
                    knownCount +=  node.Value.Count;
                    discardCandidates = discardCandidates.Append(node);
                    node = node.Next;
                }

                // No run was skipped, so the first run is already in place. It is dropped and the
                // expected index moves past its end.
                if (knownCount == 0)
                {
                    anaDimconstruct.Remove(node);
                    lastfound = node.Value.Last.Value.Item2 + 1;
                }
                else if (knownCount >= node.Value.Count)
                {
                    anaDimconstruct.Remove(node);

                    foreach (var itm in node.Value)
                        addToChanges(itm.Item1);

                    lastfound = node.Value.Last.Value.Item2 + 1;
                }
                else
                {
                    // The skipped runs are smaller, so their members are reported as moved.
                    // lastfound stays the same, and the next pass finds the same run first.
                    foreach (var nodeitem in discardCandidates)
                    {
                        anaDimconstruct.Remove(nodeitem);

                        foreach (var itm in nodeitem.Value)
                            addToChanges(itm.Item1);
                    }
                }
            }
        }

        /// <summary>
        ///     Constructor used by the serializer.
        /// </summary>
        public QueryConnection()
        {
            // A new connection starts as not converted from legacy, with no conversion time.
            ConvertedFromLegacy = new KeyValuePair<bool, KeyValuePair<DateTime?, bool>>(false, new KeyValuePair<DateTime?, bool>(null, false));
        }

        /// <summary>
        ///     Constructor used to restore serialized data.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="lastRefreshed"></param>
        /// <param name="workspaceID"></param>
        /// <param name="workSpaceName"></param>
        /// <param name="modelID"></param>
        /// <param name="modelName"></param>
        /// <param name="moduleID"></param>
        /// <param name="moduleName"></param>
        /// <param name="pageData"></param>
        /// <param name="rowData"></param>
        /// <param name="columnData"></param>
        protected QueryConnection(Guid id, DateTime lastRefreshed, Guid workspaceID, string workSpaceName,
            Guid modelID, string modelName, long moduleID, string moduleName, IEnumerable<PageConnectionGroup> pageData, IEnumerable<IGrouping<long, (long, bool, int?, long?)>> rowData, IEnumerable<IGrouping<long, (long, bool, int?, long?)>> columnData) : this()
        {
            ID = id;
            LastRefreshed = lastRefreshed;
            WorkspaceID = workspaceID;
            WorkSpaceName = workSpaceName;
            ModelID = modelID;
            ModelName = modelName;
            ModuleID = moduleID;
            ModuleName = moduleName;
            PersistentPageData = pageData;
            PersistentRowData = rowData;
            PersistentColumnData = columnData;
        }

        /// <summary>
        ///     Constructor with resource objects
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="model"></param>
        /// <param name="module"></param>
        /// <param name="pageDimensions"></param>
        /// <param name="rowDimensions"></param>
        /// <param name="colDimensions"></param>
        /// <param name="selectedPageMembers"></param>
        public QueryConnection(Workspace workspace, Model model, Module module,
            IDictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions,
            IDictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions,
            IDictionary<IPivotable, IList<IDimensionMetaData>> colDimensions, Dictionary<IPivotable, IDimensionMetaData> selectedPageMembers) : this(
                workspace.ID, workspace.Name, model.ID,
                model.Name, module.ID, module.Name,
                pageDimensions, rowDimensions, colDimensions, selectedPageMembers?.ToDictionary(k => k.Key.ID, v => v.Value))
        {
        }

        /// <summary>
        ///     Constructor with all the IDs and names of all dependent resource objects.
        /// </summary>
        /// <param name="workspaceID"></param>
        /// <param name="workSpaceName"></param>
        /// <param name="modelID"></param>
        /// <param name="modelName"></param>
        /// <param name="moduleID"></param>
        /// <param name="moduleName"></param>
        /// <param name="pageDimensions"></param>
        /// <param name="rowDimensions"></param>
        /// <param name="colDimensions"></param>
        /// <param name="selPageMembersByDimID"></param>
        public QueryConnection(Guid workspaceID, string workSpaceName, Guid modelID, string modelName,
            long moduleID, string moduleName,
            IDictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions,
            IDictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions,
            IDictionary<IPivotable, IList<IDimensionMetaData>> colDimensions,
            IDictionary<long, IDimensionMetaData> selPageMembersByDimID = null) : this()
        {
            // MinValue marks a connection that was never refreshed.
            LastRefreshed = DateTime.MinValue;

            WorkspaceID = workspaceID;
            WorkSpaceName = workSpaceName;
            ModelID = modelID;
            ModelName = modelName;
            ModuleID = moduleID;
            ModuleName = moduleName;
            // These are copied into new dictionaries, so later changes to the caller's
            // dictionaries do not reach this connection. The member lists themselves are still
            // shared.
            PageDimensions = pageDimensions?.ToDictionary(x => x.Key, x => x.Value);
            RowDimensions = rowDimensions?.ToDictionary(x => x.Key, x => x.Value);
            ColumnDimensions = colDimensions?.ToDictionary(x => x.Key, x => x.Value);

            // When no active page members are given, the first selected member of each page
            // dimension is used. The value is null when none is selected.
            var selectedPageMembersDictionary = selPageMembersByDimID?.ToDictionary(x => x.Key, x => x.Value) ?? PageDimensions?.ToDictionary(x => x.Key.ID, y => y.Value.FirstOrDefault(m => m.IsSelected));

            ActivePageMemberByDimID = selectedPageMembersDictionary;
        }

        /// <summary>
        ///     Generates a logically equivalent qyery request based upon the current state of the connection.
        /// </summary>
        /// <returns></returns>
        public QueryRequest ToQueryRequest()
        {
            var pageMembers = GetPageRowColumnDataLists();

            var qReq = new QueryRequest
            {
                Pages = pageMembers.Item1?.Select(x => new KeyValuePair<long, long>(x.Key, x.SelectedMemberId)).ToArray(),
                Rows = pageMembers.Item2.Select(group => new Grouping<long, long>(group.Key, @group.Where(x => x.Item2).Select(x => x.Item1))).ToArray(),
                Columns = pageMembers.Item3.Select(group => new Grouping<long, long>(group.Key, @group.Where(x => x.Item2).Select(x => x.Item1))).ToArray()
            };

            return qReq;
        }

        /// <summary>
        ///     Wipe out all dimension data from the connection.
        /// </summary>
        /// <param name="callDataChanged"></param>
        public override void ClearDimensionAndMemberData(bool callDataChanged)
        {
            RowDimensions = null;
            ColumnDimensions = null;
            PageDimensions = null;

            if (callDataChanged)
                OnDataChanged();
        }

        /// <summary>
        ///     Creates a copy of a this <see cref="DorriliaConnection" /> suitable for remapping.
        /// </summary>
        /// <param name="newQUATAVIOHash"></param>
        /// <param name="newWorkspaceId"></param>
        /// <param name="newWorkspaceName"></param>
        /// <param name="newModelId"></param>
        /// <param name="newModelName"></param>
        /// <param name="newModuleId"></param>
        /// <param name="newModuleName"></param>
        /// <param name="newViewId"></param>
        /// <param name="newViewName"></param>
        /// <returns></returns>
        public override DorriliaConnection Remap(string newQUATAVIOHash, Guid? newWorkspaceId, string newWorkspaceName, Guid? newModelId, string newModelName, long? newModuleId, string newModuleName, long? newViewId, string newViewName) =>
            new QueryConnection(newWorkspaceId ?? WorkspaceID, newWorkspaceName ?? WorkSpaceName, newModelId ?? ModelID, newModelName ?? ModelName, newModuleId ?? ModuleID, newModuleName ?? ModuleName, PageDimensions, RowDimensions, ColumnDimensions, ActivePageMemberByDimID)
            {
                ID = ID,
                Version = Version,
                QUATAVIOHash = newQUATAVIOHash ?? QUATAVIOHash,
                LastRefreshed = LastRefreshed,
                PersistentPageData = PersistentPageData,
                PersistentRowData = PersistentRowData,
                PersistentColumnData = PersistentColumnData,
                IsWritable = IsWritable,
                IsMultiSheet = IsMultiSheet,
                GroupId = GroupId,
                IsGroupSynchronized = IsGroupSynchronized,
                NeedsRefresh = true,
                JustRemapped = true
            };

        /// <summary>
        ///     Creates a copy of a the <see cref="DorriliaConnection" />.
        /// </summary>
        /// <returns>A copy of the instance.</returns>
        public override DorriliaConnection CreateClone() =>
            new QueryConnection(WorkspaceID, WorkSpaceName, ModelID, ModelName, ModuleID, ModuleName, PageDimensions, RowDimensions, ColumnDimensions, ActivePageMemberByDimID)
            {
                ID = ID,
                Version = Version,
                QUATAVIOHash = QUATAVIOHash,
                LastRefreshed = LastRefreshed,
                PersistentPageData = PersistentPageData,
                PersistentRowData = PersistentRowData,
                PersistentColumnData = PersistentColumnData,
                IsWritable = IsWritable,
                IsMultiSheet = IsMultiSheet,
                GroupId = GroupId,
                IsGroupSynchronized = IsGroupSynchronized,
                SheetId = SheetId
            };

        /// <inheritdoc />
        /// <summary>
        ///     Returns all of the row dimensions' metadata in the order specified
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<IEnumerable<IDimensionMetaData>> GetRowHeadersMetaData() => RowDimensions.GetMetaData(member => member.IsSelected);

        /// <inheritdoc />
        /// <summary>
        ///     Returns all of the column dimensions' metadata in the order specified, each containing an ordered collection of members.
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<IEnumerable<IDimensionMetaData>> GetColumnHeadersMetaData() => ColumnDimensions.GetMetaData(member => member.IsSelected);

        /// <inheritdoc />
        /// <summary>
        ///     Returns all of the page dimensions' metadata in the order specified.
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<IEnumerable<IDimensionMetaData>> GetPagesMetaData()
        {
            // Pages are filtered by the active member IDs across all dimensions. A member ID that
            // is active in one dimension also matches in any other dimension.
            var selectedPageMemberIds = ActivePageMemberByDimID.Where(x => x.Value != null).Select(x => x.Value.ID);
            return PageDimensions.GetMetaData(member => selectedPageMemberIds.Contains(member.ID));
        }

        /// <inheritdoc />
        /// <summary>
        ///     Creates a new copy of the <see cref="T:Dorrilia.Integrations.Connection.DorriliaConnection" />
        /// </summary>
        /// <returns></returns>
        public override DorriliaConnection CreateCopy() =>
            new QueryConnection(WorkspaceID, WorkSpaceName, ModelID, ModelName, ModuleID, ModuleName, PageDimensions, RowDimensions, ColumnDimensions, ActivePageMemberByDimID)
            {
                Version = Version,
                QUATAVIOHash = QUATAVIOHash,
                LastRefreshed = LastRefreshed,
                PersistentPageData = PersistentPageData,
                PersistentRowData = PersistentRowData,
                PersistentColumnData = PersistentColumnData,
                IsWritable = IsWritable,
                IsMultiSheet = IsMultiSheet,
                GroupId = GroupId,
                IsGroupSynchronized = IsGroupSynchronized
            };

        /// <inheritdoc />
        /// <summary>
        ///     Set the active page member for the specified dimension.
        /// </summary>
        /// <param name="dimensionId"></param>
        /// <param name="member"></param>
        public override void SetActivePageMember(long dimensionId, IDimensionMetaData member)
        {
            // Unknown dimension IDs are ignored, yet a refresh is still requested.
            if (ActivePageMemberByDimID.ContainsKey(dimensionId)) ActivePageMemberByDimID[dimensionId] = member;

            NeedsRefresh = true;
        }

        /// <summary>
        ///     Used to set the Version of when the object version was changed. This should only occur from the QUATAVIO side.
        /// </summary>
        /// <param name="version"></param>
        protected override void SetVersion(string version)
        {
            // Setting the same version again does nothing and raises no data change event.
            if (Version == version) return;

            base.SetVersion(version);

            OnDataChanged();
        }

        /// <inheritdoc />
        /// <summary>
        ///     Gets the module name and returns a string representing the object in a string.
        /// </summary>
        /// <returns></returns>
        public override string ToString() => $"{ModuleName}:'{ID.ToString()}'";

        /// <summary>
        ///     Updates all dimension metadata. This is primarily used when a reload of information is required.
        /// </summary>
        /// <param name="pageDimensions"></param>
        /// <param name="rowDimensions"></param>
        /// <param name="colDimensions"></param>
        /// <param name="activePageMemberByDimID"></param>
        /// <param name="callUpdateTrigger"></param>
        public override void UpdateData(Dictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> colDimensions, IDictionary<long, IDimensionMetaData> activePageMemberByDimID, bool callUpdateTrigger)
        {
            // This writes the backing field directly, unlike the constructor, which uses the
            // property.
            _actPageMemberByDimID = activePageMemberByDimID;
            PageDimensions = pageDimensions;
            RowDimensions = rowDimensions;
            ColumnDimensions = colDimensions;

            if (callUpdateTrigger) OnDataChanged();
        }

        /// <inheritdoc />
        /// <summary>
        ///     Checks through the changes to see if any major changes have been made in the changes report.
        /// </summary>
        /// <param name="changes"></param>
        /// <returns>TRUE - if major changes were detected, FALSE - if not</returns>
        public override bool CheckMajorChanges(List<ConnectionChange> changes)
        {
            if (changes == null) return false;
            // Only axis-level changes on rows and columns count as major. The == checks are exact,
            // so the combined Removed|Unavailable values never match here.
            return changes.Any(x => x.Change == ChangeType.ColumnDimensionAdded || x.Change == ChangeType.ColumnDimensionRemoved || x.Change == ChangeType.ColumnDimensionUnavailable || x.Change == ChangeType.ColumnOrderingChanged || x.Change == ChangeType.RowDimensionAdded || x.Change == ChangeType.RowDimensionRemoved || x.Change == ChangeType.RowDimensionUnavailable || x.Change == ChangeType.RowOrderingChanged);
        }

        /// <inheritdoc />
        /// <summary>
        ///     Generate a report of differences between the persisted connection data vs the QUATAVIO Information about the connection.
        /// </summary>
        public override List<ConnectionChange> GenerateChangeReport(bool pageDimsOnly = false)
        {

            var changes = new List<ConnectionChange>();

            //Get list of dimension IDs that are available in the saved dimensions.
            var allPersistDims = new[] {PersistentPageData?.Select(p => p.Key) ?? Enumerable.Empty<long>(), PersistentRowData?.Select(r => r.Key) ?? Enumerable.Empty<long>(), PersistentColumnData?.Select(c => c.Key) ?? Enumerable.Empty<long>()}.SelectMany(x => x);
            // A connection with nothing persisted has no baseline to compare against, so the
            // report is empty.
            if (!allPersistDims.Any())
                return changes;

            // Pages run first so that a page-only report can return early. allPersistDims is lazy
            // and is evaluated again on each use.
            CheckForPageDimensionChanges(changes, allPersistDims);

            // stop if we only check for page dims
            if (pageDimsOnly) return changes;

            CheckForRowDimensionChanges(changes);

            CheckForColumnDimensionChanges(changes);
            

            return changes;
        }
    }
}
