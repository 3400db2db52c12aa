using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Newtonsoft.Json;
using Dorrilia.Spreadsheet;
using Dorrilia.Plugins.Business.Persistence;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.CoreLib;
using Dorrilia.CoreLib.Linq2d;
using static Dorrilia.CoreLib.Linq2d.Extensions;
using log4net;

namespace Dorrilia.Plugins.Business.Connections
{
    /// <summary>
    ///  This class handles a Memberdata query
    /// </summary>
    public class QueryConnection : DorriliaConnection
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(QueryConnection));
        /// <summary>
        /// Used for minimum description size in Excel Sheet
        /// </summary>
        public override int MinimumDescriptionHeight => 3;

        /// <summary>
        /// Since Excel sheet is completely dependent on the data
        /// there is no need to set any other viewID other than module ID
        /// </summary>
        [JsonIgnore]
        public override long ViewID {
            // The view always follows the module. The setter ignores the value it is given.
            get => ModuleID;
            set => _ = ViewID;
        }

        public override long RowHeadersCount {
            get {
                // The number of header rows is the product of the selected-member counts per row
                // dimension. For example, 3 and 4 selected give 12. It is 0 when there are no
                // dimensions or any count is 0, and it is computed in long to avoid int overflow.
                var selectedCounts = RowDimensions?.Values?.Select(dimension => dimension.Count(member => member.IsSelected))
                                                  .ToList();
                return selectedCounts == null || selectedCounts.Count == 0
                    ? 0L
                    : selectedCounts.Aggregate(1L, (long x, int y) => x * y);
            }
        }

        public override long ColumnHeadersCount {
            get {
                // Same product as for rows, taken over the column dimensions.
                var selectedCounts = ColumnDimensions?.Values?.Select(dimension => dimension.Count(member => member.IsSelected))
                                                     .ToList();
                return selectedCounts == null || selectedCounts.Count == 0
                    ? 0L
                    : selectedCounts.Aggregate(1L, (long x, int y) => x * y);
            }
        }

        protected override void SetVersion(string version)
        {
            // An unchanged version neither resets nor raises OnDataChanged.
            if (Version == version) {
                return;
            }

            base.SetVersion(version);

            // We can clear the data, but we must make sure that the excel sheet knows that we need
            // to rebuild it, so call the OnDataChanged() event.
            OnDataChanged();
        }

        public QueryConnection()
        {
            // We need to make sure that all variables needed for source code to work are inintialized
            ConvertedFromLegacy = new KeyValuePair<bool, KeyValuePair<DateTime?, bool>>(false, new KeyValuePair<DateTime?, bool>(null, false));
        }

        /// <summary>
        /// This constructor is normally used by the loading code
        /// after creating this class (via it's parameterless constructor)
        /// it loads in all of the pieces of data that's needed for this connection to work.
        /// </summary>
        /// <param name="id">Connection ID of the Member Data query</param>
        /// <param name="lastRefreshed">Last DateTime that the query was completed</param>
        /// <param name="workspaceID">Workspace ID stored in model data</param>
        /// <param name="workSpaceName">Workspace Name stored in model data</param>
        /// <param name="modelID">Model ID stored in model data</param>
        /// <param name="modelName">Model Name stored in model data</param>
        /// <param name="moduleID">Module ID stored in model data</param>
        /// <param name="moduleName">Module Name stored in model data</param>
        /// <param name="pageData">pageDimsAndMembers List</param>
        /// <param name="rowData">rowDimsAndMembers List</param>
        /// <param name="columnData">colDimsAndMembers List</param>
        protected QueryConnection(Guid id,
            DateTime lastRefreshed,
            Guid workspaceID,
            string workSpaceName,
            Guid modelID,
            string modelName,
            long moduleID,
            string moduleName,
            IEnumerable<PageConnectionGroup> pageData,
            IEnumerable<IGrouping<long, (long, bool, int?, long?)>> rowData,
            IEnumerable<IGrouping<long, (long, bool, int?, long?)>> columnData)
            : this()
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
        /// This constructor is used to create Query Connections via the API.
        /// Simple convenience constructor mapping the "Property" to an appropriate class
        /// such as Workspace, Model etc..
        /// </summary>
        /// <param name="workspace">Workspace to use for lookup</param>
        /// <param name="model">Model to use for lookup</param>
        /// <param name="module">Module to use for lookup</param>
        /// <param name="pageDimensions">Dictionary with a collection of MemberMetaData used for Pages, keys are Dimenstions.</param>
        /// <param name="rowDimensions">Dictionary with a collection of MemberMetaData used for Rows,  keys are Dimenstions.</param>
        /// <param name="colDimensions">Dictionary with a collection of MemberMetaData used for Columns, keys are Dimenstions.</param>
        /// <param name="selectedPageMembers">Dictionary currently active pagemembers selected, keys are Dimensions</param>
        public QueryConnection(Workspace workspace,
                                Model model,
                                Data.Models.Module module,
                                IDictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions,
                                IDictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions,
                                IDictionary<IPivotable, IList<IDimensionMetaData>> colDimensions,
                                Dictionary<IPivotable, IDimensionMetaData> selectedPageMembers)
            : this(workspace.ID,
                  workspace.Name,
                  model.ID,
                  model.Name,
                  module.ID,
                  module.Name,
                  pageDimensions,
                  rowDimensions,
                  colDimensions,
                  selectedPageMembers?.ToDictionary(k => k.Key.ID, v => v.Value))
        {
        }

        /// <summary>
        /// This constructor is used to create Query Connections via the API.
        /// Simple convenience constructor mapping the "Property" to an appropriate class
        /// such as Workspace, Model etc..
        /// Takes a List of selected Page Members by Dimension ID instead of a list of Pivotable and selected Member pairs
        /// </summary>
        /// <param name="workspaceID">Selected workspace ID to use for lookup</param>
        /// <param name="workSpaceName">Name of the Selected workspace</param>
        /// <param name="modelID">Id of the Selected model to use for lookup</param>
        /// <param name="modelName">Name of the Selected Model</param>
        /// <param name="moduleID">Selected Module ID of the model to use for lookup</param>
        /// <param name="moduleName">Name of the Selected Module</param>
        /// <param name="pageDimensions">Dictionary with a collection of MemberMetaData used for Pages, keys are Dimenstions.</param>
        /// <param name="rowDimensions">Dictionary with a collection of MemberMetaData used for Rows,  keys are Dimenstions.</param>
        /// <param name="colDimensions">Dictionary with a collection of MemberMetaData used for Columns, keys are Dimenstions.</param>
        /// <param name="selPageMembersByDimID">Dictionary selected Members by Dimension Id to use for current Page Selections</param>
        public QueryConnection(Guid workspaceID,
                                string workSpaceName,
                                Guid modelID,
                                string modelName,
                                long moduleID,
                                string moduleName,
                                IDictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions,
                                IDictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions,
                                IDictionary<IPivotable, IList<IDimensionMetaData>> colDimensions,
                                IDictionary<long, IDimensionMetaData> selPageMembersByDimID = null)
            : this()
        {
            LastRefreshed = DateTime.MinValue;
            WorkspaceID = workspaceID;
            WorkSpaceName = workSpaceName;
            ModelID = modelID;
            ModelName = modelName;
            ModuleID = moduleID;
            ModuleName = moduleName;

            PageDimensions = pageDimensions?.ToDictionary(x => x.Key, x => x.Value);
            RowDimensions = rowDimensions?.ToDictionary(x => x.Key, x => x.Value);
            ColumnDimensions = colDimensions?.ToDictionary(x => x.Key, x => x.Value);
            // When no selections are passed, each page dimension defaults to its first selected
            // member, or null if none is selected.
            ActivePageMemberByDimID = selPageMembersByDimID?.ToDictionary(x => x.Key, x => x.Value) ?? PageDimensions?.ToDictionary(x => x.Key.ID, y => y.Value.FirstOrDefault(m => m.IsSelected));
        }

        /// <summary>
        /// Simple call to another function to represent the model data and selections in an API call that are compatibile with the server
        /// Tuple is in the order Pages, Rows and Columns
        /// </summary>
        public QueryRequest ToQueryRequest()
        {
            var (pagesList, rowsList, columnsList) = GetPageRowColumnDataLists();

            return new QueryRequest
            {
                Pages = pagesList?.Select(x => new KeyValuePair<long, long>(x.Key, x.SelectedMemberId))
                                  .ToArray(),
                Rows = rowsList.Select(group => new Grouping<long, long>(group.Key, group.Where(x => x.Item2)
                                                                                         .Select(x => x.Item1)))
                               .ToArray(),
                Columns = columnsList.Select(group => new Grouping<long, long>(group.Key, group.Where(x => x.Item2)
                                                                                                .Select(x => x.Item1)))
                                     .ToArray()
            };
        }

        /// <summary>
        /// Clears out the dimension headers, and depending on callDataChanged
        /// calls the OnDataChanged function
        /// </summary>
        /// <param name="callDataChanged"></param>
        public override void ClearDimensionAndMemberData(bool callDataChanged)
        {
            RowDimensions = null;
            ColumnDimensions = null;
            PageDimensions = null;

            if (callDataChanged) {
                OnDataChanged();
            }
        }

        /// <summary>
        /// Convenience method, to define how to clone a Query Connection without having to reload it
        /// from persistence layer.
        /// </summary>
        /// <returns></returns>
        public override DorriliaConnection CreateClone() => new QueryConnection(WorkspaceID, WorkSpaceName, ModelID, ModelName, ModuleID, ModuleName, PageDimensions, RowDimensions, ColumnDimensions, ActivePageMemberByDimID)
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
            IsGroupSynchronized = IsGroupSynchronized
        };

        public override IEnumerable<IEnumerable<IDimensionMetaData>> GetRowHeadersMetaData()
        {
            // If there aren't any row dimensions or selections then return an empty array
            return RowDimensions == null
                || !RowDimensions.Any()
                || ((RowDimensions.Any(v => v.Value == null)
                || RowDimensions.Any(v => !v.Value.Any())))
                    ? new IEnumerable<IDimensionMetaData>[] { }
                    : RowDimensions.Values.Select(dimension => dimension.Where(member => member.IsSelected)).CartesianProduct();
        }

        public override IEnumerable<IEnumerable<IDimensionMetaData>> GetColumnHeadersMetaData()
        {
            // If there aren't any column dimensions or selections then return an empty array
            return ColumnDimensions == null
                || !ColumnDimensions.Any()
                || ((ColumnDimensions.Any(v => v.Value == null))
                || ColumnDimensions.Any(v => !v.Value.Any()))
                    ? new IEnumerable<IDimensionMetaData>[] { }
                    : ColumnDimensions.Values
                                      .Select(dimension => dimension.Where(member => member.IsSelected))
                                      .CartesianProduct();
        }

        /// <summary>
        /// Convenience method that creates a clone of the Member Data Query
        /// </summary>
        /// <returns></returns>
        public override DorriliaConnection CreateCopy() => new QueryConnection(WorkspaceID, WorkSpaceName, ModelID, ModelName, ModuleID, ModuleName, PageDimensions, RowDimensions, ColumnDimensions, ActivePageMemberByDimID)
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

        public override void SetActivePageMember(long dimensionId, IDimensionMetaData member)
        {
            // make sure that we have the key first...
            if (ActivePageMemberByDimID.ContainsKey(dimensionId)) {
                ActivePageMemberByDimID[dimensionId] = member;
            }
            NeedsRefresh = true;
        }

        public override string ToString() => string.Format("{0}:'{1}'", ModuleName, ID);

        /// <summary>
        /// Function to update the Query Connection with new data and trigger events, normally used by DAL layer
        /// </summary>
        public override void UpdateData(Dictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> colDimensions, IDictionary<long, IDimensionMetaData> activePageMemberByDimID, bool callUpdateTrigger)
        {
            // This sets the backing field directly and does not copy the dictionary, so the
            // caller's dictionary is shared.
            _actPageMemberByDimID = activePageMemberByDimID;

            // make sure that we initialize the ActivePageMemberByDimID so that we know what is selected
            PageDimensions = pageDimensions;
            RowDimensions = rowDimensions;
            ColumnDimensions = colDimensions;

            if (callUpdateTrigger) {
                OnDataChanged();
            }
        }

        /// <summary>
        /// Convenience function for determining if we need to remove all the data and pivot at the same time based
        /// on what changes were applied
        /// These changes force pivoting the sheet
        /// ColumnDimensionAdded,
        /// ColumnDimensionRemoved,
        /// ColumnDimensionUnavailable,
        /// ColumnOrderingChanged,
        /// RowDimensionAdded,
        /// RowDimensionRemoved,
        /// RowDimensionUnavailable,
        /// RowOrderingChanged,
        /// IMPORTANT:  If you add a change, you must update this function!
        /// </summary>
        /// <param name="changes"></param>
        /// <returns></returns>
        public override bool CheckIfPivotIsRequired(out List<ConnectionChange> changes)
        {
            // Uses the full report, because row and column changes decide whether a pivot is
            // needed.
            changes = GenerateChangeReport(false);

            return changes.Any(x => x.Change == ChangeType.ColumnDimensionAdded ||
                                    x.Change == ChangeType.ColumnDimensionRemoved ||
                                    x.Change == ChangeType.ColumnDimensionUnavailable ||
                                    x.Change == ChangeType.ColumnOrderingChanged ||
                                    x.Change == ChangeType.RowDimensionAdded ||
                                    x.Change == ChangeType.RowDimensionRemoved ||
                                    x.Change == ChangeType.RowDimensionUnavailable ||
                                    x.Change == ChangeType.RowOrderingChanged);
        }

        /// <summary>
        /// Function that goes through and compare the persist and latest model 'quatavio' to comapre the old column definition with the new one and outputs the changes that have happened to the model.
        /// </summary>
        public override List<ConnectionChange> GenerateChangeReport(bool pageDimsOnly = false)
        {
            var changes = new List<ConnectionChange>();

            // get a complete set of dimension ids from all the persistent data
            var allPersistentDims = new[] {
                PersistentPageData?.Select(p => p.Key) ?? Enumerable.Empty<long>(),
                PersistentRowData?.Select(r => r.Key) ?? Enumerable.Empty<long>(),
                PersistentColumnData?.Select(c => c.Key) ?? Enumerable.Empty<long>()
            }.SelectMany(x => x);

            // If there are no dimensions set then we don't need to check for changes.
            if (!allPersistentDims.Any()) {
                return changes;
            }

            CheckForPageDimensionChanges(changes, allPersistentDims);

            // Page changes are always collected before this early return, so callers asking for
            // page changes only still get them.
            if (pageDimsOnly) {
                return changes;
            }

            CheckForRowDimensionChanges(changes);
            CheckForColumnDimensionChanges(changes);

            return changes;
        }

        /// <summary>
        /// Checks for all Page Dimension Changes and reports things about them.
        /// </summary>
        /// <param name="changes"></param>
        /// <param name="allPersistentDims"></param>
        private void CheckForPageDimensionChanges(List<ConnectionChange> changes, IEnumerable<long> allPersistentDims)
        {
            // If there are no dimensions set then we don't need to check for changes.
            if (PersistentPageData == null || PageDimensions == null) {
                return;
            }

            // this is going to be first & foremost with the page dims
            var persistPageDims = PersistentPageData.ToList();
            foreach (var pageDim in PageDimensions) {
                var persistPageDim = persistPageDims.FirstOrDefault(x => x.Key == pageDim.Key.ID);
                // earlier the behaviour is checked with dimension's existence in AllPersistedDimensions list. Now, it's not the case for legacy dashboard. It might be false, so check with respective persisted data
                if (persistPageDim == null) {
                    // Known elsewhere in the persisted layout, so the dimension was moved onto
                    // pages. Otherwise it is new to the sheet.
                    if (allPersistentDims.Any(id => id == pageDim.Key.ID)) {
                        changes.Add(new ConnectionChange(ID, ChangeType.PageDimensionAdded, pageDim.Key.ID, pageDim.Key.Name));
                    }
                    else {
                        changes.Add(new ConnectionChange(ID, ChangeType.PageDimensionIsNew, pageDim.Key.ID, pageDim.Key.Name));
                    }
                }
                else {
                    CompareMemberLists((ChangeType change, long memberId, IDimensionMetaData member) => {
                        changes.Add(new ConnectionChange(ID, change, pageDim.Key.ID, pageDim.Key.Name, memberId, member));
                    },
                    pageDim.Value,
                    persistPageDim.ToList(),
                    persistPageDim.SelectedMemberId);

                    // check to see if the selected member for a page dim has changed from the last time
                    IDimensionMetaData newPageSelection = ActivePageMemberByDimID != null && ActivePageMemberByDimID.ContainsKey(pageDim.Key.ID) ? ActivePageMemberByDimID[persistPageDim.Key] : pageDim.Value.FirstOrDefault(x => x.IsSelected);
                    // A missing selection compares as null against the stored ID, so it is always
                    // reported as changed. The member ID is then reported as 0.
                    if (newPageSelection?.ID != persistPageDim.SelectedMemberId) {
                        // we need to mark the whole column dimension...
                        changes.Add(new ConnectionChange(ID, ChangeType.SelectedPageMemberChanged, persistPageDim.Key, persistPageDim.DimensionName, newPageSelection?.ID ?? 0, newPageSelection));
                    }

                    // remove it when we are done.
                    persistPageDims.Remove(persistPageDim);
                }
            }

            // if there are any left, it is meaning that the changes has removed these page dims
            persistPageDims.ForEach(x => changes.Add(new ConnectionChange(ID, ((RowDimensions.Any(d => d.Key.ID == x.Key) || ColumnDimensions.Any(d => d.Key.ID == x.Key)) ? ChangeType.PageDimensionRemovedAndReadded : ChangeType.PageDimensionRemoved), x.Key, x.DimensionName)));

        }

        /// <summary>
        /// Checks for all Row Dimension Changes and reports things about them.
        /// </summary>
        /// <param name="changes">List to add the changes to.</param>
        private void CheckForRowDimensionChanges(List<ConnectionChange> changes)
        {
            // If there are no dimensions set in row, or persist then we don't need to check for changes
            if (PersistentRowData == null || RowDimensions == null) {
                return;
            }

            var persistRowDims = PersistentRowData.ToList();
            foreach (var rowDim in RowDimensions) {
                var persistRowDim = persistRowDims.FirstOrDefault(x => x.Key == rowDim.Key.ID);
                if (persistRowDim == null) {
                    changes.Add(new ConnectionChange(ID, ChangeType.RowDimensionAdded, rowDim.Key.ID, rowDim.Key.Name));
                }
                else {
                    var addedItems = new HashSet<IDimensionMetaData>();
                    CompareMemberLists((ChangeType change, long memberId, IDimensionMetaData member) =>
                    {
                        changes.Add(new ConnectionChange(ID, change, rowDim.Key.ID, rowDim.Key.Name, memberId, member));
                        // Collects members reported with the IsSelected flag so the order check
                        // ignores them. A member that has just been selected has no earlier
                        // position to have moved from. This relies on ChangeType being a flags
                        // enum.
                        if (change.HasFlag(ChangeType.IsSelected)) {
                            addedItems.Add(member);
                        }
                    },
                    rowDim.Value,
                    persistRowDim?.ToList());

                    // members that were already there but have a different position are reported as moved
                    CheckMemberOrder(member => changes.Add(new ConnectionChange(ID, ChangeType.MemberHasBeenMoved, rowDim.Key.ID, rowDim.Key.Name, member.ID, member)),
                                     persistRowDim?.Where(x => x.Item2)?.Select(x => x.Item1),
                                     rowDim.Value?.Where(x => !addedItems.Contains(x)));

                    // remove it when we are done...
                    persistRowDims.Remove(persistRowDim);
                }
            }

            // A leftover persisted row dimension that now appears in columns or pages was moved,
            // not deleted. This line assumes ColumnDimensions and PageDimensions are non-null.
            persistRowDims.ForEach(x => changes.Add(new ConnectionChange(ID, ((ColumnDimensions.Any(d => d.Key.ID == x.Key) || PageDimensions.Any(d => d.Key.ID == x.Key)) ? ChangeType.RowDimensionRemovedAndReadded : ChangeType.RowDimensionRemoved), x.Key, string.Empty)));

            //check if the order of the dimensions in the  connection's definition has changed
            IEnumerable<long> persistRowDimIDs = PersistentRowData.Select(d => d.Key);
            IEnumerable<long> newRowDimIDs = RowDimensions.Keys.Select(d => d.ID);

            // Compares positions pairwise only up to the shorter list, so a dimension that is only
            // appended or dropped at the end does not count as a reordering. Any mismatched pair
            // sets the flag.
            bool rowOrderCheckFailed = persistRowDimIDs.Zip(newRowDimIDs, (dataID, dimID) => dataID != dimID).FirstOrDefault(x => x);
            if (rowOrderCheckFailed) {
                changes.Add(new ConnectionChange(ID, ChangeType.RowOrderingChanged));
            }
        }

        /// <summary>
        /// Checks for all Column Dimension Changes and reports things about them.
        /// </summary>
        /// <param name="changes"></param>
        private void CheckForColumnDimensionChanges(List<ConnectionChange> changes)
        {
            // If there are no dimensions set in columns or persist then we don't need to check for changes
            if (PersistentColumnData == null || ColumnDimensions == null) {
                return;
            }

            var persistColDims = PersistentColumnData.ToList();
            foreach (var colDim in ColumnDimensions) {
                var persistColDim = persistColDims.FirstOrDefault(x => x.Key == colDim.Key.ID);
                if (persistColDim == null) {
                    changes.Add(new ConnectionChange(ID, ChangeType.ColumnDimensionAdded, colDim.Key.ID, colDim.Key.Name));
                }
                else {
                    var addedItems = new HashSet<IDimensionMetaData>();
                    CompareMemberLists((ChangeType change, long memberId, IDimensionMetaData member) =>
                    {
                        changes.Add(new ConnectionChange(ID, change, colDim.Key.ID, colDim.Key.Name, memberId, member));
                        if (change.HasFlag(ChangeType.IsSelected)) {
                            addedItems.Add(member);
                        }
                    },
                    colDim.Value,
                    persistColDim?.ToList());

                    // members that were already there but have a different position are reported as moved
                    CheckMemberOrder(member => changes.Add(new ConnectionChange(ID, ChangeType.MemberHasBeenMoved, colDim.Key.ID, colDim.Key.Name, member.ID, member)),
                                     persistColDim.Where(x => x.Item2).Select(x => x.Item1),
                                     colDim.Value?.Where(x => !addedItems.Contains(x)));

                    // remove it when we are done...
                    persistColDims.Remove(persistColDim);
                }
            }

            persistColDims.ForEach(x => changes.Add(new ConnectionChange(ID, ((RowDimensions.Any(d => d.Key.ID == x.Key) || PageDimensions.Any(d => d.Key.ID == x.Key)) ? ChangeType.ColumnDimensionRemovedAndReadded : ChangeType.ColumnDimensionRemoved), x.Key, string.Empty)));

            //check if the order of the dimensions in the  connection's definition has changed only if there are no removed/added dims
            if (PersistentColumnData.Count() == ColumnDimensions.Count())
            {
                List<long> persistColDimIDs = PersistentColumnData.Select(d => d.Key).ToList();
                List<long> newColDimIDs = ColumnDimensions.Keys.Select(d => d.ID).ToList();

                for (int i = 0; i < persistColDimIDs.Count; i++)
                {
                    if (persistColDimIDs[i] != newColDimIDs[i])
                    {
                        changes.Add(new ConnectionChange(ID, ChangeType.ColumnOrderingChanged));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Fires the action for each different member change between new sheet definition and previous sheet definition
        /// </summary>
        /// <param name="addToChanges">Action thats to be called for each member change</param>
        /// <param name="members">List containing new sheet defintion</param>
        /// <param name="persistentMemberData">List containing previous sheet definition</param>
        private static void CompareMemberLists(Action<ChangeType, long, IDimensionMetaData> addToChanges, IList<IDimensionMetaData> members, IEnumerable<(long MemberID, bool IsSelected, int? DisplayIndex, long? ParentID)> persistentMemberData, long? selectedPageMemberId = null)
        {
            //this check has been put, because new dimension can be added if the number of columns are increased by cutting and pasting, and
            //if a new dimension was simply added by adding column
            if (members == null || !members.Any())
            {
                foreach ((long MemberID, bool IsSelected, int? DisplayIndex, long? ParentID) pMember in persistentMemberData)
                {
                    addToChanges((selectedPageMemberId.HasValue && selectedPageMemberId.Value == pMember.MemberID) ? ChangeType.SelectedPageMemberRemoved : ChangeType.MemberHasBeenRemoved, pMember.MemberID, null);
                }

                return;
            }
            //We need to abort if a member id appears multiple times in the DimensionMetaData list
            if (members.GroupBy(x => x.ID).Where(g => g.Count() > 1)?.Any() == true)
            {
                return;
            }
            Dictionary<long, IDimensionMetaData> newData = members.ToDictionary(x => x.ID, x => x);
            //Continues the foreach above, in case the keys are all unique in the Member Meta Data list
            foreach ((long MemberID, bool IsSelected, int? DisplayIndex, long? ParentID) pMember in persistentMemberData)
            {
                if (!newData.ContainsKey(pMember.MemberID))
                {
                    addToChanges((selectedPageMemberId.HasValue && selectedPageMemberId.Value == pMember.MemberID) ? ChangeType.SelectedPageMemberRemoved : ChangeType.MemberHasBeenRemoved, pMember.MemberID, null);
                    continue;
                }
                //pMember's memberID in newData lands here
                IDimensionMetaData newPMemberData = newData[pMember.MemberID];
                if (pMember.IsSelected && !newPMemberData.IsSelected)
                {
                    addToChanges(ChangeType.MemberHasBeenDeselected, newPMemberData.ID, newPMemberData);
                }
                else if (!pMember.IsSelected && newPMemberData.IsSelected)
                {
                    addToChanges(ChangeType.MemberHasBeenSelected, newPMemberData.ID, newPMemberData);
                }
                // Matched members are taken out of the map, so what remains after this loop are
                // members that are new in the model.
                newData.Remove(pMember.MemberID);
            }

            foreach (var newPMember in newData)
            {
                if (newPMember.Value.IsSelected)
                {
                    addToChanges(ChangeType.MemberIsNewAndSelected, newPMember.Value.ID, newPMember.Value);
                }
                else
                {
                    addToChanges(ChangeType.MemberIsNewAndNotSelected, newPMember.Value.ID, newPMember.Value);
                }
            }
        }

        /// <summary>
        /// If some Grid dimensions are no longer available in the model (by being removed or missing from a 'WS'/'Core' model or any reason),
        /// the helper function syncs the persisted info for the connection with those dimensions as available dimensions and the members on the
        /// sheet as available members (as the members can be managed by just the users and it cant be out of sync).
        ///
        /// the function syncs the row and col dimension info to the members available on the sheet and the page dimension info to the way it
        /// is in the current model
        /// </summary>
        /// <param name="rowMemberIdsOnSheet">row members displayed on the current sheet</param>
        /// <param name="colMemberIdsOnSheet">column members displayed on the current sheet</param>
        public void SyncConnectionWithAvailableSheetMembers(IEnumerable<long> rowMemberIdsOnSheet, IEnumerable<long> colMemberIdsOnSheet)
        {
            // first sync for rows, create hash set for faster searchs
            HashSet<long> rowSheetHash = new HashSet<long>(rowMemberIdsOnSheet);
            // if no dimensions are available (removed or presev errors), all is false, dont do anything
            if (PersistentRowData.All(r => r.Any(d => d.Item2)))
            {
                PersistentRowData = PersistentRowData.Select(dimensionInfo => new Grouping<long, (long, bool, int?, long?)>(dimensionInfo.Key, dimensionInfo.Select(memberInfo => (memberInfo.Item1, rowSheetHash.Contains(memberInfo.Item1), memberInfo.Item3, memberInfo.Item4))))
                                                     .ToList();
            }

            // then sync for columns, create hash set for faster searchs
            HashSet<long> colSheetHash = new HashSet<long>(colMemberIdsOnSheet);
            // if no dimensions are available (removed or persist errors), all is false, dont do anything
            if (PersistentColumnData.All(r => r.Any(d => d.Item2)))
            {
                PersistentColumnData = PersistentColumnData.Select(dimensionInfo => new Grouping<long, (long, bool, int?, long?)>(dimensionInfo.Key, dimensionInfo.Select(memberInfo => (memberInfo.Item1, colSheetHash.Contains(memberInfo.Item1), memberInfo.Item3, memberInfo.Item4))))
                                                        .ToList();
            }
        }

        internal static void CheckMemberOrder(Action<IDimensionMetaData> addToChanges, IEnumerable<long> persistList, IEnumerable<IDimensionMetaData> quatavioList)
        {
            // A null new list means there is nothing to compare, so it returns before the argument
            // checks below.
            if (quatavioList == null)
            {
                return;
            }

            if (addToChanges == null)
            {
                throw new ArgumentNullException(nameof(addToChanges));
            }

            if (persistList == null)
            {
                throw new ArgumentNullException(nameof(persistList));
            }

            // The order check is skipped when a selected member ID appears more than once,
            // as CompareMemberLists does.
            if (quatavioList.Where(x => x.IsSelected).GroupBy(x => x.ID).Any(g => g.Count() > 1))
            {
                return;
            }

            // Builds a map from member ID to its position among the selected members of the new
            // list. Index 0 is the first selected member. Selected IDs are unique here.
            var quatavioDictionary = quatavioList?
                .Where(x => x.IsSelected)?
                .Select((item, index) => (item, index))?
                .ToDictionary(x => x.item.ID, x => ((long)x.index, x.item));

            // Splits the persisted member order into runs of members whose new positions are
            // consecutive. For example, persisted order A,B,C,D with new positions 2,3,0,1 gives
            // the runs [A(2),B(3)] and [C(0),D(1)]. Only members selected in both old and new
            // lists take part.
            LinkedList<LinkedList<(IDimensionMetaData, long)>> sequenceList = new LinkedList<LinkedList<(IDimensionMetaData, long)>>();
            foreach (long id in persistList)
            {
                // Persisted members that are no longer selected, or are gone, are skipped.
                // Removals and deselections are reported by CompareMemberLists.
                if (quatavioDictionary.ContainsKey(id))
                {
                    (long, IDimensionMetaData) quatavioItem = quatavioDictionary[id];
                    // A member extends the current run only when its new position is exactly one
                    // more than the previous member's. Otherwise it starts a new run.
                    if (sequenceList.Count == 0 || sequenceList.Last.Value.Last.Value.Item2 != quatavioItem.Item1 - 1L)
                    {
                        sequenceList.AddLast(new LinkedList<(IDimensionMetaData, long)>());
                        sequenceList.Last.Value.AddFirst((quatavioItem.Item2, quatavioItem.Item1));
                    }
                    else
                    {
                        sequenceList.Last.Value.AddLast((quatavioItem.Item2, quatavioItem.Item1));
                    }
                }
            }

            // The position the next in-order run must start at. The loop settles one run per pass,
            // starting from position 0.
            long allowedNumber = 0;
            // Stops once one run is left, because a single run is already in order relative to
            // everything settled before it.
            while (sequenceList.Count > 1)
            {
                int sequenceLength = 0;
                IEnumerable<LinkedListNode<LinkedList<(IDimensionMetaData, long)>>> lessSequences = Enumerable.Empty<LinkedListNode<LinkedList<(IDimensionMetaData, long)>>>();

                LinkedListNode<LinkedList<(IDimensionMetaData, long)>> orderedSequence = sequenceList.First;
                // Walks forward to the first run that starts at the allowed position, counting how
                // many members sit in the runs before it. If no run starts there, the walk stops
                // on the last run.
                while (orderedSequence.Value.First.Value.Item2 != allowedNumber && orderedSequence.Next != null)
                {
                    sequenceLength += orderedSequence.Value.Count;
                    lessSequences = lessSequences.Append(orderedSequence);
                    orderedSequence = orderedSequence.Next;
                }

                // remove current ordered or everything smaller changes.
                if (sequenceLength == 0)
                {
                    sequenceList.Remove(orderedSequence);
                    allowedNumber = orderedSequence.Value.Last.Value.Item2 + 1L;
                }
                else if (sequenceLength >= orderedSequence.Value.Count)
                {
                    sequenceList.Remove(orderedSequence);
                    foreach ((IDimensionMetaData, long) member in orderedSequence.Value)
                    {
                        addToChanges(member.Item1);
                    }
                    allowedNumber = orderedSequence.Value.Last.Value.Item2 + 1L;
                }
                else
                {
                    //found fewer changes in the sequence prior to the ordered sequence than the count of the ordered sequence
                    foreach (LinkedListNode<LinkedList<(IDimensionMetaData, long)>> sequenceNode in lessSequences)
                    {
                        sequenceList.Remove(sequenceNode);
                        foreach ((IDimensionMetaData, long) member in sequenceNode.Value)
                        {
                            addToChanges(member.Item1);
                        }
                    }
                }
            }
        }
    }
}
