/*
 * Represents a module connection that keeps two views of its layout: live dimension metadata in
 * page, row and column dictionaries, and saved id lists (PersistentPageData, PersistentRowData,
 * PersistentColumnData) held on the base Connection. ToQueryRequest first copies the live view
 * into the saved view, but only when all three live dictionaries are set, and then builds a query
 * from the selected members in the saved view. GenerateChangeReport works the other way: it
 * compares the saved lists against the live dimensions through CompareMemberLists and
 * CheckMemberOrder and produces ConnectionChange entries. DataChanged is raised when the version
 * changes, when the active page map is replaced, and by ClearDimensionAndMemberData or UpdateData
 * when asked. Choosing a page member sets NeedsRefresh, which raises NeedsRefreshStateChanged.
 */
using Dorrilia.CoreLib;
using Dorrilia.Plugins.Business.Persistence;
using Dorrilia.Plugins.Data.Models;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.Plugins.Business
{
    /// <summary>
    /// Handler for NeedsRefreshStateChanged; it receives the connection and the new flag value.
    /// </summary>
    public delegate void NeedsRefreshStateChangedEventHandler(DorriliaConnection connection, bool needsRefresh);

    public class DorriliaConnection : Connection
    {
        private static readonly ILog Log = log4net.LogManager.GetLogger(typeof(DorriliaConnection));
        private bool _needsRefresh;
        /// <summary>
        /// Backing field of ActivePageMemberByDimID; keys are dimension IDs, not pivotables.
        /// </summary>
        private IDictionary<long, IDimensionMetaData> _actPageMemberByDimID;

        public event NeedsRefreshStateChangedEventHandler NeedsRefreshStateChanged;
        public event DataChangedEventHandler DataChanged;

        /// <summary>
        /// Excluded from JSON serialization, like the live dimension properties below, so refresh
        /// state is not written out.
        /// </summary>
        [JsonIgnore]
        public bool NeedsRefresh
        {
            get
            {
                return _needsRefresh;
            }
            set
            {
                // Assigning the same value is ignored, so listeners hear only real transitions;
                // setting true twice raises the event once.
                if (_needsRefresh == value)
                    return;

                _needsRefresh = value;

                NeedsRefreshStateChanged?.Invoke(this, _needsRefresh);
            }
        }

        protected override void SetVersion(string version)
        {
            // An unchanged version returns early, so DataChanged fires only on a real change and
            // only after base.SetVersion has stored it.
            if (Version == version)
                return;

            base.SetVersion(version);

            DataChanged?.Invoke(this);
        }

        /// <summary>
        /// Live page dimensions: each pivotable maps to its member list, and the IsSelected flags
        /// mark the choices. The row and column properties below have the same shape.
        /// </summary>
        [JsonIgnore]
        public virtual IDictionary<IPivotable, IList<IDimensionMetaData>> PageDimensions { get; set; }
        [JsonIgnore]
        public virtual IDictionary<IPivotable, IList<IDimensionMetaData>> RowDimensions { get; set; }
        [JsonIgnore]
        public virtual IDictionary<IPivotable, IList<IDimensionMetaData>> ColumnDimensions { get; set; }

        /// <summary>
        /// Active page member per page dimension, keyed by the dimension's ID. A value may be null
        /// when that dimension has no selected member.
        /// </summary>
        [JsonIgnore]
        public IDictionary<long, IDimensionMetaData> ActivePageMemberByDimID
        {
            get
            {
                return _actPageMemberByDimID;
            }
            set
            {
                // Every assignment raises DataChanged, even when the same map is assigned again.
                _actPageMemberByDimID = value;
                DataChanged?.Invoke(this);
            }
        }

        /// <summary>
        /// True when page dimensions are set (they may be empty) and at least one row or column
        /// dimension exists. For example, empty pages, null rows and one column dimension give
        /// true.
        /// </summary>
        [JsonIgnore]
        public bool HasDimensionAndMemberData => PageDimensions != null && ((RowDimensions != null && RowDimensions.Any()) || (ColumnDimensions != null && ColumnDimensions.Any()));

        public DorriliaConnection()
        {
        }

        /// <summary>
        /// Rebuilds a connection from its saved form only. The live page, row and column
        /// dictionaries stay null, so HasDimensionAndMemberData is false until they are supplied.
        /// </summary>
        protected DorriliaConnection(
            System.Guid id, System.DateTime lastRefreshed, System.Guid workspaceID, string workSpaceName,
            System.Guid modelID, string modelName, long moduleID, string moduleName, IEnumerable<PageConnectionGroup> pageData,
            IEnumerable<IGrouping<long, System.Tuple<long, bool>>> rowData, IEnumerable<IGrouping<long, System.Tuple<long, bool>>> columnData)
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
        /// Takes ids and names from the workspace, model and module objects. No active page map is
        /// passed on, so the main constructor derives one from the page dimensions.
        /// </summary>
        public DorriliaConnection(Workspace workspace, Model model, Module module,
            IDictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions,
            IDictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions,
            IDictionary<IPivotable, IList<IDimensionMetaData>> colDimensions)
            : this(workspace.ID, workspace.Name, model.ID, model.Name, module.ID, module.Name, pageDimensions, rowDimensions, colDimensions)
        {

        }

        /// <summary>
        /// Main constructor. The three dictionaries are copied into new dictionaries, but the
        /// member lists inside them are shared with the caller; null inputs stay null.
        /// </summary>
        public DorriliaConnection(System.Guid workspaceID, string workSpaceName, System.Guid modelID, string modelName, long moduleID, string moduleName,
            IDictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> colDimensions,
            IDictionary<long, IDimensionMetaData> selPageMembersByDimID = null)
        {
            // Starts at DateTime.MinValue; this constructor records no refresh time.
            LastRefreshed = System.DateTime.MinValue;
            WorkspaceID = workspaceID;
            WorkSpaceName = workSpaceName;
            ModelID = modelID;
            ModelName = modelName;
            ModuleID = moduleID;
            ModuleName = moduleName;
            PageDimensions = pageDimensions?.ToDictionary(x => x.Key, x => x.Value);
            RowDimensions = rowDimensions?.ToDictionary(x => x.Key, x => x.Value);
            ColumnDimensions = colDimensions?.ToDictionary(x => x.Key, x => x.Value);

            // Without an explicit map, each page dimension's active member is its first selected
            // member, or null if none is selected. Members [X unselected, Y selected, Z selected]
            // give Y. A supplied map is copied, not shared.
            ActivePageMemberByDimID = (selPageMembersByDimID == null) ?
                PageDimensions?.ToDictionary(x => x.Key.ID, y => y.Value.FirstOrDefault(m => m.IsSelected)) :
                selPageMembersByDimID.ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Converts a plain Connection through the protected constructor, so only identifiers and
        /// saved data carry over. Null gives null.
        /// </summary>
        public static DorriliaConnection FromConnection(Connection obj)
        {
            if (obj == null)
                return null;

            return new DorriliaConnection(obj.ID, obj.LastRefreshed, obj.WorkspaceID, obj.WorkSpaceName, obj.ModelID, obj.ModelName, obj.ModuleID, obj.ModuleName,
                obj.PersistentPageData, obj.PersistentRowData, obj.PersistentColumnData);
        }

        /// <summary>
        /// Builds the query from the saved lists. Those lists are first rebuilt from the live
        /// dimensions only when the page, row and column dictionaries are all set; otherwise
        /// whatever is already saved is queried.
        /// </summary>
        public QueryRequest ToQueryRequest()
        {
            if (PageDimensions != null && RowDimensions != null && ColumnDimensions != null)
            {
                // Saved page data is rebuilt from scratch, so a page dimension without an active
                // member drops out of it.
                var pageData = new List<PageConnectionGroup>(PageDimensions.Count);

                foreach (var pageDim in PageDimensions)
                {
                    // An active page member from ActivePageMemberByDimID wins. Otherwise the first
                    // selected member of the dimension is used; a page with neither is left out.
                    var activeMember = ActivePageMemberByDimID?.FirstOrDefault(x => x.Key == pageDim.Key.ID).Value ?? pageDim.Value.FirstOrDefault(m => m.IsSelected);
                    // Stores the dimension id and name, the chosen member id with its label (or
                    // its name if there is no label), and the whole member list as (id, selected)
                    // pairs.
                    if (activeMember != null)
                        pageData.Add(new PageConnectionGroup(pageDim.Key.ID, pageDim.Key.Name, activeMember.ID, activeMember.Label ?? activeMember.Name, pageDim.Value?.Select(m => Tuple.Create(m.ID, m.IsSelected)).ToList()));
                }

                base.PersistentPageData = pageData;

                // Row and column data keep every member with its selection flag, in live order.
                // The query below filters them down to selected members.
                base.PersistentRowData = RowDimensions.Select(dim => new Grouping<long, Tuple<long, bool>>(dim.Key.ID, dim.Value.Select(x => Tuple.Create(x.ID, x.IsSelected)).ToList())).ToList();
                base.PersistentColumnData = ColumnDimensions.Select(dim => new Grouping<long, Tuple<long, bool>>(dim.Key.ID, dim.Value.Select(x => Tuple.Create(x.ID, x.IsSelected)).ToList())).ToList();
            }

            // Pages become (dimension id, selected member id) pairs. Rows and columns become
            // groups holding only the ids of selected members: saved row 7 with
            // (1,true),(2,false),(3,true) gives group 7 with [1,3].
            return new QueryRequest
            {
                Pages = PersistentPageData?.Select(x => new KeyValuePair<long, long>(x.Key, x.SelectedMemberId)).ToArray(),
                Rows = PersistentRowData.Select(group => new Grouping<long, long>(group.Key, group.Where(x => x.Item2).Select(x => x.Item1))).ToArray(),
                Columns = PersistentColumnData.Select(group => new Grouping<long, long>(group.Key, group.Where(x => x.Item2).Select(x => x.Item1))).ToArray()
            };
        }

        /// <summary>
        /// Drops the live dimension dictionaries but keeps the active page map and the saved lists,
        /// so later queries fall back to the saved data.
        /// </summary>
        public void ClearDimensionAndMemberData(bool callDataChanged)
        {
            RowDimensions = null;
            ColumnDimensions = null;
            PageDimensions = null;

            if (callDataChanged)
                DataChanged?.Invoke(this);
        }

        /// <summary>
        /// Clone keeps the same ID. Like Copy, it goes through the main constructor, so the
        /// dimension dictionaries and the active page map are new dictionaries that share member
        /// objects, while the saved lists are assigned as the same references.
        /// </summary>
        public static DorriliaConnection Clone(DorriliaConnection connection)
        {
            if (connection == null) throw new System.NullReferenceException("connection cannot be equal to null");

            var ac = connection;

            return new DorriliaConnection(ac.WorkspaceID, ac.WorkSpaceName, ac.ModelID, ac.ModelName, ac.ModuleID, ac.ModuleName, ac.PageDimensions, ac.RowDimensions, ac.ColumnDimensions, ac.ActivePageMemberByDimID)
            {
                ID = ac.ID,
                Type = ac.Type,
                Version = ac.Version,
                QUATAVIOHash = ac.QUATAVIOHash,
                LastRefreshed = ac.LastRefreshed,
                PersistentPageData = ac.PersistentPageData,
                PersistentRowData = ac.PersistentRowData,
                PersistentColumnData = ac.PersistentColumnData
            };
        }

        /// <summary>
        /// Same as Clone, except that ID is not copied from the source connection.
        /// </summary>
        public static DorriliaConnection Copy(DorriliaConnection connection)
        {
            if (connection == null) throw new System.NullReferenceException("connection cannot be equal to null");

            var ac = connection;

            return new DorriliaConnection(ac.WorkspaceID, ac.WorkSpaceName, ac.ModelID, ac.ModelName, ac.ModuleID, ac.ModuleName, ac.PageDimensions, ac.RowDimensions, ac.ColumnDimensions, ac.ActivePageMemberByDimID)
            {
                Type = ac.Type,
                Version = ac.Version,
                QUATAVIOHash = ac.QUATAVIOHash,
                LastRefreshed = ac.LastRefreshed,
                PersistentPageData = ac.PersistentPageData,
                PersistentRowData = ac.PersistentRowData,
                PersistentColumnData = ac.PersistentColumnData
            };
        }

        /// <summary>
        /// Replaces the active member only for a dimension already in the map; an unknown dimension
        /// id changes nothing there, yet NeedsRefresh is still set. Writing through the indexer
        /// bypasses the property setter, so DataChanged is not raised.
        /// </summary>
        public void SetActivePageMember(long dimensionId, IDimensionMetaData member)
        {
            if (ActivePageMemberByDimID.ContainsKey(dimensionId))
                ActivePageMemberByDimID[dimensionId] = member;

            NeedsRefresh = true;
        }

        /// <summary>
        /// Module name followed by the connection ID in quotes.
        /// </summary>
        public override string ToString()
        {
            return $"{ModuleName}:'{this.ID.ToString()}'";
        }

        /// <summary>
        /// Replaces all live data at once. The dictionaries are stored as given, without copying,
        /// and DataChanged fires once, only if callUpdateTrigger is true.
        /// </summary>
        public void UpdateData(Dictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> colDimensions, IDictionary<long, IDimensionMetaData> activePageMemberByDimID, bool callUpdateTrigger)
        {
            // The backing field is written directly so that the property setter does not raise
            // DataChanged on its own.
            _actPageMemberByDimID = activePageMemberByDimID;

            PageDimensions = pageDimensions;

            RowDimensions = rowDimensions;

            ColumnDimensions = colDimensions;

            if (callUpdateTrigger)
            {
                DataChanged?.Invoke(this);
            }
        }

        /// <summary>
        /// Returns one ConnectionChange per difference between the saved lists and the live
        /// dimensions, working through the page, row and column sections in that order. Each
        /// section runs only when both its saved and its live data are present.
        /// </summary>
        public static List<ConnectionChange> GenerateChangeReport(DorriliaConnection connection)
        {
            if (connection == null)
                throw new System.ArgumentNullException(nameof(connection));

            var changes = new List<ConnectionChange>();

            // All saved dimension ids from every axis. The query is lazy and is enumerated again
            // on each Any call. With nothing saved there is nothing to compare, so the report is
            // empty.
            var allKeys = new IEnumerable<long>[3] {
                connection.PersistentPageData?.Select(p => p.Key) ?? Enumerable.Empty<long>(),
                connection.PersistentRowData?.Select(r => r.Key) ?? Enumerable.Empty<long>(),
                connection.PersistentColumnData?.Select(c => c.Key) ?? Enumerable.Empty<long>()
            }.SelectMany(x => x);

            if (!allKeys.Any())
                return changes;

            if (connection.PersistentPageData != null && connection.PageDimensions != null)
            {
                // Working copy: each matched group is removed, so what remains are saved page
                // dimensions no longer on the live page axis.
                var persistentPageData = connection.PersistentPageData.ToList();

                foreach (var pageDim in connection.PageDimensions)
                {
                    var existingDimension = persistentPageData.FirstOrDefault(x => x.Key == pageDim.Key.ID);

                    if (existingDimension == null)
                    {
                        // A live page dimension with no saved page group is reported as added when
                        // its id appears elsewhere in the saved data, and as new when no saved
                        // data mentions it.
                        if (allKeys.Any(id => id == pageDim.Key.ID))
                            changes.Add(new ConnectionChange(connection.ID, ChangeType.PageDimensionAdded, pageDim.Key.ID, pageDim.Key.Name));
                        else
                            changes.Add(new ConnectionChange(connection.ID, ChangeType.PageDimensionIsNew, pageDim.Key.ID, pageDim.Key.Name));

                        continue;
                    }

                    // The saved selected page member id is passed so that, if that member is gone,
                    // its change also carries SelectedPageMemberNotFound.
                    CompareMemberLists((change, memberId, member) => changes.Add(new ConnectionChange(connection.ID, change, pageDim.Key.ID, pageDim.Key.Name, memberId, member)), pageDim.Value, existingDimension.ToList(), existingDimension.SelectedMemberId);

                    // The current choice is the active page map entry if there is one
                    // (existingDimension.Key equals pageDim.Key.ID here), else the first selected
                    // live member. A null choice never matches the saved id and is reported with
                    // member id 0.
                    var sp = (connection.ActivePageMemberByDimID != null) && connection.ActivePageMemberByDimID.ContainsKey(pageDim.Key.ID) ? connection.ActivePageMemberByDimID[existingDimension.Key] : pageDim.Value.FirstOrDefault(x => x.IsSelected);

                    if (sp?.ID != existingDimension.SelectedMemberId)
                        changes.Add(new ConnectionChange(connection.ID, ChangeType.SelectedPageMemberChanged, existingDimension.Key, existingDimension.DimensionName, sp != null ? sp.ID : 0, sp));

                    persistentPageData.Remove(existingDimension);
                }

                // Leftover saved page dimensions are reported as moved if their id is now a live
                // row or column dimension, otherwise as about to be removed.
                persistentPageData.ForEach(x => changes.Add(new ConnectionChange(connection.ID, (ChangeType)(connection.RowDimensions.Any(d => d.Key.ID == x.Key) || connection.ColumnDimensions.Any(d => d.Key.ID == x.Key) ? ChangeType.PageDimensionHasBeenMoved : ChangeType.PageDimensionWillBeRemoved), x.Key, x.DimensionName)));
            }

            if (connection.PersistentRowData != null && connection.RowDimensions != null)
            {
                var persistentRowData = connection.PersistentRowData.ToList();

                foreach (var rowDim in connection.RowDimensions)
                {
                    var existingDimension = persistentRowData.FirstOrDefault(x => x.Key == rowDim.Key.ID);

                    if (existingDimension == null)
                    {
                        changes.Add(new ConnectionChange(connection.ID, ChangeType.RowDimensionAdded, rowDim.Key.ID, rowDim.Key.Name));

                        continue;
                    }

                    // Members whose change carries the IsSelected flag are left out of the order
                    // check. Keeping them would shift the indices: saved [A,B] with live selected
                    // [A,N,B] gives A:0 and B:2, which is two runs and a reported move.
                    var addedItems = new HashSet<IDimensionMetaData>();

                    CompareMemberLists((change, memberId, member) =>
                    {
                        changes.Add(new ConnectionChange(connection.ID, change, rowDim.Key.ID, rowDim.Key.Name, memberId, member));
                        if (change.HasFlag(ChangeType.IsSelected))
                            addedItems.Add(member);
                    }, rowDim.Value, existingDimension);

                    // The saved order comes from the saved selected ids; the live order comes from
                    // the live members minus those just collected.
                    CheckMemberOrder(member => changes.Add(new ConnectionChange(connection.ID, ChangeType.MemberHasBeenMoved, rowDim.Key.ID, rowDim.Key.Name, member.ID, member)), existingDimension?.Where(x => x.Item2)?.Select(x => x.Item1), rowDim.Value?.Where(x => !addedItems.Contains(x)));

                    persistentRowData.Remove(existingDimension);
                }

                // Leftover saved row dimensions count as moved if they are now on the column or
                // page axis, and as removed otherwise. Saved row data has no name, so the name is
                // empty.
                persistentRowData.ForEach(x => changes.Add(new ConnectionChange(connection.ID, (ChangeType)(connection.ColumnDimensions.Any(d => d.Key.ID == x.Key) || connection.PageDimensions.Any(d => d.Key.ID == x.Key) ? ChangeType.RowDimensionHasBeenMoved : ChangeType.RowDimensionWillBeRemoved), x.Key, string.Empty))); // remaining dimension data not in connection

                var groupKeys = connection.PersistentRowData.Select(d => d.Key);
                var dimKeys = connection.RowDimensions.Keys.Select(d => d.ID);

                // Saved and live dimension ids are compared position by position, stopping at the
                // shorter list. Saved [1,2] against live [2,1] reports a change; saved [1,2,3]
                // against live [1,2] does not.
                if (groupKeys.Zip(dimKeys, (dataID, dimID) => dataID != dimID).FirstOrDefault(x => x))
                    changes.Add(new ConnectionChange(connection.ID, ChangeType.RowOrderingChanged));
            }

            if (connection.PersistentColumnData != null && connection.ColumnDimensions != null)
            {
                var persistentColumnData = connection.PersistentColumnData.ToList();

                foreach (var colDim in connection.ColumnDimensions)
                {
                    var existingDimension = persistentColumnData.FirstOrDefault(x => x.Key == colDim.Key.ID);

                    if (existingDimension == null)
                    {
                        changes.Add(new ConnectionChange(connection.ID, ChangeType.ColumnDimensionAdded, colDim.Key.ID, colDim.Key.Name));

                        continue;
                    }

                    // Same exclusion as for rows, so members reported with an IsSelected-flagged
                    // change do not shift the order indices.
                    var addedItems = new HashSet<IDimensionMetaData>();

                    CompareMemberLists((change, memberId, member) =>
                    {
                        changes.Add(new ConnectionChange(connection.ID, change, colDim.Key.ID, colDim.Key.Name, memberId, member));
                        if (change.HasFlag(ChangeType.IsSelected))
                            addedItems.Add(member);
                    }, colDim.Value, existingDimension);

                    CheckMemberOrder(member => changes.Add(new ConnectionChange(connection.ID, ChangeType.MemberHasBeenMoved, colDim.Key.ID, colDim.Key.Name, member.ID, member)), existingDimension.Where(x => x.Item2).Select(x => x.Item1), colDim.Value?.Where(x => !addedItems.Contains(x)));

                    persistentColumnData.Remove(existingDimension);
                }

                // Leftover saved column dimensions count as moved if they are now on the row or
                // page axis, and as removed otherwise, with an empty name.
                persistentColumnData.ForEach(x => changes.Add(new ConnectionChange(connection.ID, (ChangeType)(connection.RowDimensions.Any(d => d.Key.ID == x.Key) || connection.PageDimensions.Any(d => d.Key.ID == x.Key) ? ChangeType.ColumnDimensionHasBeenMoved : ChangeType.ColumnDimensionWillBeRemoved), x.Key, string.Empty))); // remaining dimension data not in connection

                // Column ordering is checked only when both sides have the same number of
                // dimensions, and then pairwise. Unlike rows, a difference in count never yields
                // ColumnOrderingChanged.
                if (connection.PersistentColumnData.Count() == connection.ColumnDimensions.Count())
                {
                    var persistList = connection.PersistentColumnData.Select(d => d.Key).ToList();
                    var quatavioList = connection.ColumnDimensions.Keys.Select(d => d.ID).ToList();

                    for (int i = 0; i < persistList.Count(); i++)
                    {
                        if (persistList[i] != quatavioList[i])
                        {
                            changes.Add(new ConnectionChange(connection.ID, ChangeType.ColumnOrderingChanged));
                            break;
                        }
                    }
                }
            }

            return changes;
        }

        /// <summary>
        /// Reports member-level differences between one live member list and its saved (id,
        /// selected) pairs through the callback. Only page dimensions pass selectedPageMemberId.
        /// </summary>
        static void CompareMemberLists(System.Action<ChangeType, long, IDimensionMetaData> addToChanges, IList<IDimensionMetaData> members, IEnumerable<Tuple<long, bool>> persistentMemberData, long? selectedPageMemberId = null)
        {
            // Missing member references
            if (members == null || !members.Any())
            {
                foreach (var id in persistentMemberData)
                {
                    // The saved selected page member also gets SelectedPageMemberNotFound; rows
                    // and columns pass no id, so they never get it.
                    addToChanges.Invoke(selectedPageMemberId.HasValue && selectedPageMemberId.Value == id.Item1 ? ChangeType.MemberDataIsMissingFromDorrilia | ChangeType.SelectedPageMemberNotFound : ChangeType.MemberDataIsMissingFromDorrilia, id.Item1, null);
                }
                return;
            }

            // duplicate member ids: no comparison is made
            var repeats = members.GroupBy(x => x.ID).Where(g => g.Count() > 1);

            // Duplicate ids would make ToDictionary below throw, so returning here leaves the
            // dimension with no member changes.
            if (repeats != null && repeats.Any())
            {
                return;
            }

            var allMembers = members.ToDictionary(x => x.ID, x => x);

            /* look for missing, deselected or newly selected members in QUATAVIO */
            foreach (var persistMem in persistentMemberData)
            {
                // Each saved id is looked up and then removed, so the dictionary ends up holding
                // only live members absent from the saved list. A saved id listed twice is found
                // the first time and reported missing the second time.
                if (!allMembers.ContainsKey(persistMem.Item1))
                {
                    addToChanges.Invoke(selectedPageMemberId.HasValue && selectedPageMemberId.Value == persistMem.Item1 ? ChangeType.MemberDataIsMissingFromDorrilia | ChangeType.SelectedPageMemberNotFound : ChangeType.MemberDataIsMissingFromDorrilia, persistMem.Item1, null);
                }
                else
                {
                    var quatavioMem = allMembers[persistMem.Item1];
                    // Only a flip of the selection flag is reported: saved (4,true) with live 4
                    // unselected gives MemberHasBeenDeselected, while saved (4,true) with live 4
                    // selected gives nothing.
                    if (persistMem.Item2 && !quatavioMem.IsSelected)
                    {
                        addToChanges.Invoke(ChangeType.MemberHasBeenDeselected, quatavioMem.ID, quatavioMem);
                    }
                    else if (!persistMem.Item2 && quatavioMem.IsSelected)
                    {
                        addToChanges.Invoke(ChangeType.MemberHasBeenSelected, quatavioMem.ID, quatavioMem);
                    }
                    allMembers.Remove(persistMem.Item1);
                }
            }

            /* look for new members in QUATAVIO */
            foreach (var newMembers in allMembers)
            {
                // Whatever is left was never saved, so it is reported as new, split by its current
                // selection.
                if (newMembers.Value.IsSelected)
                    addToChanges.Invoke(ChangeType.MemberIsNewAndSelected, newMembers.Value.ID, newMembers.Value);
                else
                    addToChanges.Invoke(ChangeType.MemberIsNewAndNotSelected, newMembers.Value.ID, newMembers.Value);
            }
        }

        /// <summary>
        /// Rewrites the saved row and column data so that each member's selection flag tells
        /// whether its id is among the given sheet ids, keeping dimension and member order. Saved
        /// row 5 with (10,true),(11,false) and sheet rows {11} becomes (10,false),(11,true). Row
        /// ids affect only row data, and column ids only column data.
        /// </summary>
        public static void SyncConnectionWithAvailableSheetMembers(DorriliaConnection connection, IEnumerable<long> rowMemberIdsOnSheet, IEnumerable<long> colMemberIdsOnSheet)
        {
            if (connection == null)
                throw new System.ArgumentNullException(nameof(connection));

            var rowSheetHash = rowMemberIdsOnSheet.ToHashSet();

            connection.PersistentRowData = connection.PersistentRowData.Select(dimensionInfo => new Grouping<long, System.Tuple<long, bool>>(dimensionInfo.Key, dimensionInfo.Select(memberInfo => System.Tuple.Create(memberInfo.Item1, rowSheetHash.Contains(memberInfo.Item1))))).ToList();

            var colSheetHash = colMemberIdsOnSheet.ToHashSet();

            connection.PersistentColumnData = connection.PersistentColumnData.Select(dimensionInfo => new Grouping<long, System.Tuple<long, bool>>(dimensionInfo.Key, dimensionInfo.Select(memberInfo => System.Tuple.Create(memberInfo.Item1, colSheetHash.Contains(memberInfo.Item1))))).ToList();
        }

        /// <summary>
        /// Reports selected members whose position changed, reporting as few as possible. quatavioList's
        /// selected members are numbered 0.. in current order; persistList walks saved ids and
        /// groups them into runs whose current indices rise by exactly one. Saved [A,B,C] with
        /// current order [B,C,A] gives runs [A:2] and [B:0,C:1], so only A is reported.
        /// </summary>
        internal static void CheckMemberOrder(System.Action<IDimensionMetaData> addToChanges, IEnumerable<long> persistList, IEnumerable<IDimensionMetaData> quatavioList)
        {
            // With no live list there is nothing to order against, so this returns before the
            // argument checks below.
            if (quatavioList == null)
                return;

            if (addToChanges == null)
                throw new ArgumentNullException(nameof(addToChanges));

            if (persistList == null)
                throw new ArgumentNullException(nameof(persistList));

            // Duplicate selected ids would make the index map ambiguous and make ToDictionary
            // throw, so no moves are reported.
            if (quatavioList.Where(x => x.IsSelected).GroupBy(x => x.ID).Any(g => g.Count() > 1))
                return;

            // Maps each selected live member id to its position among the selected members and to
            // the member itself. Here Item1 is the index and Item2 the member, while run entries
            // below store them as (member, index).
            var quatavio = quatavioList.Where(x => x.IsSelected).Select((item, index) => new { item, index }).ToDictionary(x => x.item.ID, x => (index: (long)x.index, x.item));

            // Runs of saved ids whose current indices rise by one, kept in saved order.
            var sequences = new System.Collections.Generic.LinkedList<System.Collections.Generic.LinkedList<(IDimensionMetaData, long)>>();

            foreach (var l in persistList)
            {
                // Saved ids that are not currently selected are skipped and do not break a run:
                // saved [A,X,B] with A:0 and B:1 still forms one run.
                if (quatavio.ContainsKey(l))
                {
                    var v = quatavio[l];

                    // A new run starts when there is none yet or when the index is not exactly one
                    // past the previous entry's index.
                    if (sequences.Count == 0 || sequences.Last.Value.Last.Value.Item2 != v.Item1 - 1)
                    {
                        sequences.AddLast(new System.Collections.Generic.LinkedList<(IDimensionMetaData, long)>());
                        sequences.Last.Value.AddFirst((v.Item2, v.Item1));
                    }
                    else
                    {
                        sequences.Last.Value.AddLast((v.Item2, v.Item1));
                    }
                }
            }

            // anchor is the next current index expected in the settled order; runs are settled
            // from index 0 upward.
            long anchor = 0;

            // Each pass settles or removes at least one run until a single run remains, and that
            // last run is never reported.
            while (sequences.Count > 1)
            {
                int closest = 0;
                var candidates = Enumerable.Empty<System.Collections.Generic.LinkedListNode<System.Collections.Generic.LinkedList<(IDimensionMetaData, long)>>>();
                var n = sequences.First;

                // Walks the runs in saved order, summing the sizes of those before the run that
                // starts at anchor. If no run starts there, the walk stops at the last run.
                while (n.Value.First.Value.Item2 != anchor && n.Next != null)
                {
                    closest += n.Value.Count;
                    candidates = candidates.Append(n);
                    n = n.Next;
                }

                // Nothing precedes the anchor run, so it is already in place: drop it and move the
                // anchor past its last index.
                if (closest == 0)
                {
                    sequences.Remove(n);
                    anchor = n.Value.Last.Value.Item2 + 1;
                }
                else if (closest >= n.Value.Count)
                {
                    // When the runs ahead hold at least as many members as the anchor run, the
                    // anchor run's members are reported. Saved [A,B,C] with current [C,A,B] gives
                    // runs [A:1,B:2] and [C:0]; since 2 >= 1, only C is reported.
                    sequences.Remove(n);
                    foreach (var l in n.Value)
                    {
                        addToChanges(l.Item1);
                    }
                    anchor = n.Value.Last.Value.Item2 + 1;
                }
                else
                {
                    // Otherwise the runs ahead are smaller, so they are reported and dropped
                    // instead. The anchor stays, and the next pass finds its run first and settles
                    // it.
                    foreach (var c in candidates)
                    {
                        sequences.Remove(c);
                        foreach (var l in c.Value)
                        {
                            addToChanges(l.Item1);
                        }
                    }
                }
            }
        }
    }
}
