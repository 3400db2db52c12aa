/*
 * Holds a view-backed connection: the workspace, model, module and view it points at, the version
 * strings of the view and its three axes, and the dimension and member metadata of its page, row
 * and column axes. Header metadata is built by walking the member-ID tuples of the view
 * definition's row and column axes, looking up each ID in the dimension metadata, and then
 * trimming the unused members. Change detection compares the live ViewDefinition with the snapshot
 * that SetPersistentData stores in PersistentViewDefinition. GenerateChangeReport collects
 * ConnectionChange entries for the page axis first, then rows, then columns. CreateClone,
 * CreateCopy and Remap all build a new instance through the long constructor and then copy shared
 * state; ViewDefinition objects are shared by reference between the copies.
 */
using Dorrilia.CoreLib.Hashing;
using Dorrilia.Plugins.Data.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.Integrations.Connection
{
    /// <summary>
    /// Connection whose data is shaped by a view definition; most axis-related behaviour from
    /// DorriliaConnection is overridden here.
    /// </summary>
    public class ViewConnection : DorriliaConnection
    {
        /// <summary>
        /// Static, so one value serves every instance; GetViewDisplayName shows it in place of a
        /// view literally named "default".
        /// </summary>
        public static string DefaultViewName { get; set; } = "default";

        /// <summary>
        /// Live definition of the view, which the header methods and change detection read; it is
        /// not written to or read from JSON, so a deserialized instance has it null until it is
        /// assigned again.
        /// </summary>
        [JsonIgnore]
        public ViewDefinition ViewDefinition { get; set; }

        /// <summary>
        /// Snapshot that SetPersistentData copies from ViewDefinition; while it is null,
        /// GenerateChangeReport returns an empty list.
        /// </summary>
        [JsonIgnore]
        public ViewDefinition PersistentViewDefinition { get; set; }

        /// <summary>
        /// Starts as an empty string rather than null, so string use before assignment does not
        /// fail.
        /// </summary>
        public override string ViewName { get; set; } = string.Empty;

        public override int MinimumDescriptionHeight => 4;

        public override long ViewID { get; set; }

        /// <summary>
        /// Parameterless constructor, chained by the long constructor and usable for
        /// deserialization.
        /// </summary>
        public ViewConnection() { }

        /// <summary>
        /// Flattens the domain objects into IDs, names and versions; an axis that is missing passes
        /// a null version. Selected page members are re-keyed from pivotable objects to their IDs,
        /// so two pivotables sharing an ID make ToDictionary throw. viewDefinition.Definition must
        /// be non-null, or the argument list throws before any field is set.
        /// </summary>
        public ViewConnection(Workspace workspace, Model model, Module module, ViewDefinition viewDefinition, IDictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> colDimensions, IDictionary<IPivotable, IDimensionMetaData> selectedPageMembers)
            : this(workspace.ID, workspace.Name, model.ID, model.Name, module.ID, module.Name, viewDefinition.ID, viewDefinition.Name, viewDefinition.Version, viewDefinition.Definition.RowAxis?.Version, viewDefinition.Definition.ColumnAxis?.Version, viewDefinition.Definition.PageAxis?.Version, pageDimensions, rowDimensions, colDimensions, selectedPageMembers?.ToDictionary(k => k.Key.ID, v => v.Value))
        {
            // Assigned here because the chained constructor has no parameter for the definition
            // object itself.
            ViewDefinition = viewDefinition;
        }

        /// <summary>
        /// Each dimension dictionary is copied into a new dictionary, so later adding or removing
        /// keys in the caller's dictionary does not affect this connection, while the member lists
        /// inside are still shared.
        /// </summary>
        public ViewConnection(Guid workspaceID, string workSpaceName, Guid modelID, string modelName, long moduleID, string moduleName, long viewID, string viewName, string viewVersion, string rowVersion, string columnVersion, string pageVersion, IDictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> colDimensions, IDictionary<long, IDimensionMetaData> selPageMembersByDimID = null)
            : this()
        {
            // DateTime.MinValue is earlier than any real refresh time.
            LastRefreshed = DateTime.MinValue;
            WorkspaceID = workspaceID;
            WorkSpaceName = workSpaceName;
            ModelID = modelID;
            ModelName = modelName;
            ModuleID = moduleID;
            ModuleName = moduleName;
            ViewID = viewID;
            ViewName = viewName;
            ViewVersion = viewVersion;
            ColumnVersion = columnVersion;
            RowVersion = rowVersion;
            PageVersion = pageVersion;
            PageDimensions = pageDimensions?.ToDictionary(x => x.Key, x => x.Value);
            RowDimensions = rowDimensions?.ToDictionary(x => x.Key, x => x.Value);
            ColumnDimensions = colDimensions?.ToDictionary(x => x.Key, x => x.Value);
            // An explicit selection wins. Without one, each page dimension gets the first of its
            // members flagged IsSelected, or null when none is flagged. For example, page
            // dimension 7 with members [a, b*] (b selected) gives {7: b}. When both sources are
            // null, the map stays null.
            ActivePageMemberByDimID = selPageMembersByDimID?.ToDictionary(x => x.Key, x => x.Value)
                ?? PageDimensions?.ToDictionary(x => x.Key.ID, y => y.Value.FirstOrDefault(m => m.IsSelected));

        }

        /// <summary>
        /// Raises OnDataChanged only on a real change; setting the same string again (compared with
        /// ==) does nothing.
        /// </summary>
        protected override void SetVersion(string version)
        {
            if (Version == version)
            {
                return;
            }

            base.SetVersion(version);
            OnDataChanged();
        }

        /// <summary>
        /// These four version strings are sent in ToViewRequest, and AppendViewAxis puts the axis
        /// versions on the axes it creates.
        /// </summary>
        public string ViewVersion { get; set; }
        public string ColumnVersion { get; set; }
        public string RowVersion { get; set; }
        public string PageVersion { get; set; }

        /// <summary>
        /// Always an empty sequence; nothing is ever yielded.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<long> SelectedPagesID => Enumerable.Empty<long>();

        /// <summary>
        /// The outer length of the jagged member-ID array, i.e. the number of row tuples; it is 0
        /// when the definition, axis or array is null. ViewDefinition itself must be non-null.
        /// </summary>
        public override long RowHeadersCount => ViewDefinition.Definition?.RowAxis?.DimensionMembersIDs?.GetLongLength(0) ?? 0;

        /// <summary>
        /// Same count for the column axis: one entry per column tuple.
        /// </summary>
        public override long ColumnHeadersCount => ViewDefinition.Definition?.ColumnAxis?.DimensionMembersIDs?.GetLongLength(0) ?? 0;

        public static string GetViewDisplayName(string viewName)
        {
            // Case-sensitive match: only exactly "default" is replaced, "Default" is returned
            // unchanged, and a null name is returned as null because the comparison is not 0.
            return string.Compare(viewName, "default") == 0 ? DefaultViewName : viewName;
        }

        /// <summary>
        /// Gives the view definition the named axis ("Rows", "Columns" or "Pages") when it has none: an empty axis with the
        /// connection's version of that axis, so the pivot dialog can read all three. Other names change nothing.
        /// </summary>
        public void AppendViewAxis(string axisName)
        {
            // When there is no definition yet, a minimal one is built from the connection's own
            // ID, name and view version, so the axis can be attached to it.
            ViewDefinition ??= new ViewDefinition { ID = ViewID, Name = ViewName, Version = ViewVersion };
            var definition = ViewDefinition.Definition ??= new ViewDefinition.AxesDefinition();
            // Names are matched case-sensitively; an axis that already exists is left untouched by
            // the ??= assignments.
            switch (axisName)
            {
                case "Rows":
                    definition.RowAxis ??= new ViewDefinition.Axis { DimensionIDs = new long[0], DimensionMembersIDs = new long[0][], Version = RowVersion };
                    break;
                case "Columns":
                    definition.ColumnAxis ??= new ViewDefinition.Axis { DimensionIDs = new long[0], DimensionMembersIDs = new long[0][], Version = ColumnVersion };
                    break;
                case "Pages":
                    definition.PageAxis ??= new ViewDefinition.PageAxis { Pages = new ViewDefinition.Page[0], Version = PageVersion };
                    break;
            }
        }

        /// <summary>
        /// Only the page part of the base class's data lists is used; the row and column parts are
        /// discarded.
        /// </summary>
        public ViewRequest ToViewRequest()
        {
            (IEnumerable<Persistence.PageConnectionGroup> enumerableOfPageSelectedMemberIds, _, _) = GetPageRowColumnDataLists();

            // PageMembersSelected becomes null when the page group sequence is null, and otherwise
            // holds one selected member ID per page group, in the order of that sequence.
            var request = new ViewRequest
            {
                Version = ViewVersion,
                ColumnVersion = ColumnVersion,
                RowVersion = RowVersion,
                PagesVersion = PageVersion,
                PageMembersSelected = enumerableOfPageSelectedMemberIds?.Select(x => x.SelectedMemberId).ToArray(),
            };

            return request;
        }

        /// <summary>
        /// Only the three axis dictionaries are cleared; ActivePageMemberByDimID and both view
        /// definitions are kept.
        /// </summary>
        public override void ClearDimensionAndMemberData(bool callDataChanged)
        {
            RowDimensions = null;
            ColumnDimensions = null;
            PageDimensions = null;

            if (callDataChanged)
            {
                OnDataChanged();
            }
        }

        /// <summary>
        /// Keeps the same ID as the source. The object initializer runs after the constructor, so
        /// the versions, view name and view ID set there are the final values.
        /// </summary>
        public override DorriliaConnection CreateClone()
        {
            return new ViewConnection(WorkspaceID, WorkSpaceName, ModelID, ModelName, ModuleID, ModuleName, ViewID, ViewName, Version,
                RowVersion, ColumnVersion, PageVersion, PageDimensions, RowDimensions, ColumnDimensions, ActivePageMemberByDimID)
            {
                ID = ID,
                Version = Version,
                QUATAVIOHash = QUATAVIOHash,
                LastRefreshed = LastRefreshed,
                PersistentPageData = PersistentPageData,
                PersistentRowData = PersistentRowData,
                PersistentColumnData = PersistentColumnData,
                ViewVersion = ViewVersion,
                RowVersion = RowVersion,
                ColumnVersion = ColumnVersion,
                PageVersion = PageVersion,
                ViewName = ViewName,
                ViewID = ViewID,
                ViewDefinition = ViewDefinition,
                PersistentViewDefinition = PersistentViewDefinition,
                IsWritable = IsWritable,
                IsMultiSheet = IsMultiSheet,
                GroupId = GroupId,
                IsGroupSynchronized = IsGroupSynchronized,
                SheetId = SheetId
            };
        }

        /// <summary>
        /// Trims RowDimensions down to the members referenced by the row axis, then does the same
        /// for the columns through GetColumnHeadersMetaData.
        /// </summary>
        public void CalculateHeadersMetaData()
        {
            if (RowDimensions == null || ViewDefinition?.Definition.RowAxis == null)
            {
                Enumerable.Empty<IDimensionMetaData[]>();
            }
            else
            {
                // Keyed by member ID across all row dimensions, so the same member ID appearing in
                // two dimensions makes ToDictionary throw.
                var rowDataDic = RowDimensions.Values
                    .SelectMany(x => x)
                    .ToDictionary(k => k.ID, v => Tuple.Create(v, false));
                // ToArray forces the lambdas to run, and running them is what marks each
                // referenced member in rowDataDic.
                ViewDefinition.Definition.RowAxis.DimensionMembersIDs
                    .Select(row =>
                        row.Select(item =>
                        {
                            // A member ID on the axis that is absent from RowDimensions throws
                            // KeyNotFoundException.
                            var metadata = rowDataDic[item];
                            if (!metadata.Item2)
                            {
                                metadata = Tuple.Create(metadata.Item1, true);
                                rowDataDic[item] = metadata;
                            }

                            return metadata.Item1;
                        })
                        .ToArray()
                    )
                    .ToArray();

                RowDimensions = RowDimensions
                    .ToDictionary(
                        x => x.Key,
                        x => (IList<IDimensionMetaData>)x.Value
                            .Where(item => rowDataDic[item.ID].Item2)
                            .Select(x => x)
                            .ToList()
                        );
            }

            // Called for its effect of trimming ColumnDimensions.
            GetColumnHeadersMetaData();
        }

        /// <summary>
        /// Returns one array per row tuple, holding the metadata of each member in that tuple. As a
        /// side effect, it replaces RowDimensions with a copy that keeps only the members the axis
        /// uses. Example: RowDimensions {Region: [N, S, E]} with axis [[N], [S]] returns [[N], [S]]
        /// and leaves {Region: [N, S]}.
        /// </summary>
        public override IEnumerable<IEnumerable<IDimensionMetaData>> GetRowHeadersMetaData()
        {
            // Only ViewDefinition is null-checked; a non-null ViewDefinition whose Definition is
            // null throws here.
            if (RowDimensions == null || ViewDefinition?.Definition.RowAxis == null)
            {
                return Enumerable.Empty<IDimensionMetaData[]>();
            }

            // The bool in each tuple is a "referenced" flag. Every entry starts false and flips to
            // true when the axis mentions that ID.
            var rowDataDic = RowDimensions.Values
                .SelectMany(x => x)
                .ToDictionary(k => k.ID, v => Tuple.Create(v, false));

            var metadata = ViewDefinition.Definition.RowAxis.DimensionMembersIDs
                .Select(row =>
                    row.Select(item =>
                    {
                        // Tuples are immutable, so flipping the flag means storing a new tuple;
                        // after the first hit, the entry is only read.
                        var metadata = rowDataDic[item];
                        if (!metadata.Item2)
                        {
                            metadata = Tuple.Create(metadata.Item1, true);
                            rowDataDic[item] = metadata;
                        }

                        return metadata.Item1;
                    })
                    .ToArray()
                )
                .ToArray();

            // Builds a new dictionary with the same keys and member order. A dimension none of
            // whose members are referenced keeps its key with an empty list.
            RowDimensions = RowDimensions
                .ToDictionary(
                    x => x.Key,
                    x => (IList<IDimensionMetaData>)x.Value
                        .Where(item => rowDataDic[item.ID].Item2)
                        .Select(x => x)
                        .ToList()
                    );
            // Materialized arrays, so callers can enumerate the result several times without
            // changing RowDimensions again.
            return metadata;
        }

        public override IEnumerable<IEnumerable<IDimensionMetaData>> GetPagesMetaData()
        {
            // A deferred query; each Contains call in the predicate enumerates
            // ActivePageMemberByDimID again. Dimensions with no active member are skipped.
            var selectedPageMemberIds = ActivePageMemberByDimID
                .Where(x => x.Value != null).Select(x => x.Value.ID);

            // Throws if ActivePageMemberByDimID is itself null.
            return PageDimensions.GetMetaData(i => selectedPageMemberIds.Contains(i.ID));
        }

        /// <summary>
        /// Column counterpart of GetRowHeadersMetaData, with the same lookup, flagging and trimming
        /// of ColumnDimensions.
        /// </summary>
        public override IEnumerable<IEnumerable<IDimensionMetaData>> GetColumnHeadersMetaData()
        {
            if (ColumnDimensions == null || ViewDefinition?.Definition.ColumnAxis == null)
            {
                return Enumerable.Empty<IDimensionMetaData[]>();
            }

            // Keyed by member ID over all column dimensions; a repeated ID throws.
            var colDataDic = ColumnDimensions.Values
                .SelectMany(x => x)
                .ToDictionary(k => k.ID, v => Tuple.Create(v, false));

            // For each column tuple, resolves each member ID in turn; an ID missing from
            // ColumnDimensions throws KeyNotFoundException.
            var metadata = ViewDefinition.Definition.ColumnAxis.DimensionMembersIDs
                .Select(column =>
                    column.Select(item =>
                    {
                        var metadata = colDataDic[item];
                        if (!metadata.Item2)
                        {
                            metadata = Tuple.Create(metadata.Item1, true);
                            colDataDic[item] = metadata;
                        }

                        return metadata.Item1;
                    })
                    .ToArray()
                )
                .ToArray();

            // Keeps only the members flagged while resolving the column tuples, keeping their
            // original order.
            ColumnDimensions = ColumnDimensions
                .ToDictionary(
                    x => x.Key,
                    x => (IList<IDimensionMetaData>)x.Value
                        .Where(item => colDataDic[item.ID].Item2)
                        .Select(x => x)
                        .ToList()
                    );
            return metadata;
        }

        /// <summary>
        /// Only dimensions already in the map are updated; an unknown dimensionId is ignored, but
        /// NeedsRefresh is still set. A null member is stored as given.
        /// </summary>
        public override void SetActivePageMember(long dimensionId, IDimensionMetaData member)
        {
            if (ActivePageMemberByDimID.ContainsKey(dimensionId))
            {
                ActivePageMemberByDimID[dimensionId] = member;
            }
            NeedsRefresh = true;
        }

        /// <summary>
        /// Each null argument keeps the current value. The result keeps this ID and is flagged
        /// NeedsRefresh and JustRemapped, so it is refreshed against its new target.
        /// </summary>
        public override DorriliaConnection Remap(string newQUATAVIOHash, Guid? newWorkspaceId, string newWorkspaceName, Guid? newModelId, string newModelName, long? newModuleId, string newModuleName, long? newViewId, string newViewName)
        {
            return new ViewConnection(newWorkspaceId ?? WorkspaceID, newWorkspaceName ?? WorkSpaceName, newModelId ?? ModelID, newModelName ?? ModelName, newModuleId ?? ModuleID, newModuleName ?? ModuleName, newViewId ?? ViewID, newViewName ?? ViewName, ViewVersion,
                RowVersion, ColumnVersion, PageVersion, PageDimensions, RowDimensions, ColumnDimensions, ActivePageMemberByDimID)
            {
                ID = ID,
                Version = Version,
                QUATAVIOHash = newQUATAVIOHash ?? QUATAVIOHash,
                LastRefreshed = LastRefreshed,
                PersistentPageData = PersistentPageData,
                PersistentRowData = PersistentRowData,
                PersistentColumnData = PersistentColumnData,
                ViewDefinition = ViewDefinition,
                PersistentViewDefinition = PersistentViewDefinition,
                IsWritable = IsWritable,
                IsMultiSheet = IsMultiSheet,
                GroupId = GroupId,
                IsGroupSynchronized = IsGroupSynchronized,
                NeedsRefresh = true,
                JustRemapped = true
            };
        }

        /// <summary>
        /// ID is not assigned, so the copy keeps whatever ID a new instance gets, unlike
        /// CreateClone, which keeps the source ID.
        /// </summary>
        public override DorriliaConnection CreateCopy()
        {
            return new ViewConnection(WorkspaceID, WorkSpaceName, ModelID, ModelName, ModuleID, ModuleName, ViewID, ViewName, ViewVersion,
                RowVersion, ColumnVersion, PageVersion, PageDimensions, RowDimensions, ColumnDimensions, ActivePageMemberByDimID)
            {
                Version = Version,
                QUATAVIOHash = QUATAVIOHash,
                LastRefreshed = LastRefreshed,
                PersistentPageData = PersistentPageData,
                PersistentRowData = PersistentRowData,
                PersistentColumnData = PersistentColumnData,
                ViewName = ViewName,
                ViewID = ViewID,
                ViewDefinition = ViewDefinition,
                PersistentViewDefinition = PersistentViewDefinition,
                IsWritable = IsWritable,
                IsMultiSheet = IsMultiSheet,
                GroupId = GroupId,
                IsGroupSynchronized = IsGroupSynchronized
            };
        }

        public override string ToString()
        {
            return $"{ModuleName}:'{ID.ToString()}'";
        }

        /// <summary>
        /// The active page map is written to the backing field rather than through the
        /// ActivePageMemberByDimID property. All four dictionaries are stored by reference, unlike
        /// the constructor, which copies them.
        /// </summary>
        public override void UpdateData(Dictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions,
            IDictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> colDimensions,
            IDictionary<long, IDimensionMetaData> activePageMemberByDimID, bool callUpdateTrigger)
        {
            _actPageMemberByDimID = activePageMemberByDimID;
            PageDimensions = pageDimensions;
            RowDimensions = rowDimensions;
            ColumnDimensions = colDimensions;

            if (callUpdateTrigger)
            {
                OnDataChanged();
            }
        }

        /// <summary>
        /// Compares whole member tuples of one axis. Each tuple becomes a SeedFactorHash key mapped
        /// to its index, so a tuple repeated within one list makes ToDictionary throw.
        /// </summary>
        private void CheckForDimensionMemberListChanges(Action<ChangeType, int, long[]> addToChanges, DimensionAxis axis, long[][] activeDimensionMembers, long[][] persistDimensionMembers)
        {
            // Find the List of Lists Differences
            var persistMap = persistDimensionMembers.Select((line, index) => new { line, index });
            var dicPersist = persistMap.ToDictionary(customTuple => new SeedFactorHash<long>(customTuple.line), customTuple => customTuple.index);

            var activeMap = activeDimensionMembers.Select((line, index) => new { line, index });
            var dicActive = activeMap.ToDictionary(customTuple => new SeedFactorHash<long>(customTuple.line), customTuple => customTuple.index);

            // Tuples present only in the persisted list are reported as removed, with their
            // persisted index and member IDs.
            DictionaryExceptAnotherIgnoreValue(dicPersist, dicActive, out var addedListDictionary);

            foreach (var kvp in addedListDictionary)
            {
                // Tuples containing -1 produce no add or remove entry.
                if (!kvp.Key.Set.Contains(-1))
                {
                    addToChanges(axis == DimensionAxis.Row ? ChangeType.RowMemberRemoved : ChangeType.ColumnMemberRemoved, kvp.Value, persistDimensionMembers[kvp.Value]);
                }
            }
            // Tuples present only in the active list are reported as added, with their active
            // index and member IDs.
            DictionaryExceptAnotherIgnoreValue(dicActive, dicPersist, out var removedListDictionary);

            foreach (var kvp in removedListDictionary)
            {
                if (!kvp.Key.Set.Contains(-1))
                {
                    addToChanges(axis == DimensionAxis.Row ? ChangeType.RowMemberAdded : ChangeType.ColumnMemberAdded, kvp.Value, activeDimensionMembers[kvp.Value]);
                }
            }

            // A position mismatch that the adds and removes do not explain gives one list-changed
            // entry with index -1 and no member IDs.
            if (CheckListOrder(dicPersist, dicActive, removedListDictionary, addedListDictionary) == false)
            {
                addToChanges(axis == DimensionAxis.Row ? ChangeType.RowMemberListChanged : ChangeType.ColumnMemberListChanged, -1, null);
            }
        }

        private void AssessChangesInViewList(Dictionary<SeedFactorHash<long>, int> activeMemberIdsAxis, Dictionary<SeedFactorHash<long>, int> persistMemberIdsAxis)
        {
            DictionaryExceptAnotherIgnoreValue(persistMemberIdsAxis, activeMemberIdsAxis, out var addedListDictionary);
            DictionaryExceptAnotherIgnoreValue(activeMemberIdsAxis, persistMemberIdsAxis, out var removedListDictionary);

            CheckListOrder(persistMemberIdsAxis, activeMemberIdsAxis, removedListDictionary, addedListDictionary);
        }

        /// <summary>
        /// Null or empty input gives false. Only these ten structural kinds count; member
        /// additions, removals and page selection changes do not.
        /// </summary>
        public override bool CheckMajorChanges(List<ConnectionChange> changes)
        {
            return changes?.Any(x =>
                x.Change == ChangeType.ColumnDimensionAdded ||
                x.Change == ChangeType.ColumnDimensionRemoved ||
                x.Change == ChangeType.ColumnDimensionUnavailable ||
                x.Change == ChangeType.ColumnOrderingChanged ||
                x.Change == ChangeType.RowDimensionAdded ||
                x.Change == ChangeType.RowDimensionRemoved ||
                x.Change == ChangeType.RowDimensionUnavailable ||
                x.Change == ChangeType.RowOrderingChanged ||
                x.Change == ChangeType.RowMemberOrderingChanged ||
                x.Change == ChangeType.ColumnMemberOrderingChanged
            ) == true;
        }

        public override void SetPersistentData()
        {
            base.SetPersistentData();
            // Stores a reference rather than a copy, so later in-place edits to that object, such
            // as those from AppendViewAxis, also show up in the snapshot.
            PersistentViewDefinition = ViewDefinition;
        }

        public override List<ConnectionChange> GenerateChangeReport(bool pageDimsOnly = false)
        {
            var activeViewDefinition = ViewDefinition;
            var persistViewDefinition = PersistentViewDefinition;

            var changes = new List<ConnectionChange>();

            // Without a snapshot there is nothing to compare against, so no changes are reported.
            if (persistViewDefinition == null) return changes;

            try
            {
                // The persisted row and column axes and their DimensionIDs must exist; a null one
                // throws NullReferenceException, which propagates to the caller.
                var totalDimIds = persistViewDefinition.Definition.RowAxis.DimensionIDs.Concat(persistViewDefinition.Definition.ColumnAxis.DimensionIDs).ToArray();

                // When the snapshot has neither row nor column dimensions, even page changes are
                // not checked.
                if (!totalDimIds.Any()) return changes;

                // ID-to-name map over all three axes. Distinct compares IDs only, so when the same
                // ID appears twice, the row name beats the column name, which beats the page name.
                var dimDictionary =
                    (RowDimensions?.Keys.Select(k => new KeyValuePair<long, string>(k.ID, k.Name)) ?? new List<KeyValuePair<long, string>>())
                    .Union(
                        ColumnDimensions?.Keys.Select(k => new KeyValuePair<long, string>(k.ID, k.Name)) ?? new List<KeyValuePair<long, string>>())
                    .Union(
                        PageDimensions?.Keys.Select(k => new KeyValuePair<long, string>(k.ID, k.Name)) ?? new List<KeyValuePair<long, string>>())
                    .Distinct(new dimensionKvpComparer())
                    .ToDictionary(o => o.Key, o => o.Value);

                // Same map for members, built from every member list of every axis; it supplies
                // names for member-level changes.
                var memberLookup = (RowDimensions?.Values.SelectMany(x => x).Select(k => new KeyValuePair<long, string>(k.ID, k.Name)) ?? new List<KeyValuePair<long, string>>())
                    .Union(
                    ColumnDimensions?.Values.SelectMany(x => x).Select(k => new KeyValuePair<long, string>(k.ID, k.Name)) ?? new List<KeyValuePair<long, string>>())
                    .Union(
                    PageDimensions?.Values.SelectMany(x => x).Select(k => new KeyValuePair<long, string>(k.ID, k.Name)) ?? new List<KeyValuePair<long, string>>())
                    .Distinct(new dimensionKvpComparer())
                    .ToDictionary(o => o.Key, o => o.Value);

                // Page changes come first. totalDimIds, the persisted row and column dimensions,
                // decide whether a page dimension moved there from another axis or is new.
                CheckForPageDimensionChanges(ViewDefinition, PersistentViewDefinition, changes, totalDimIds, dimDictionary, memberLookup);

                // With pageDimsOnly set, the row and column checks and the MemberID filter below
                // are skipped.
                if (pageDimsOnly) return changes;

                CheckForRowDimensionChanges(activeViewDefinition, persistViewDefinition, changes, dimDictionary, memberLookup);

                CheckForColumnDimensionChanges(activeViewDefinition, persistViewDefinition, changes, dimDictionary, memberLookup);

                //removed changes without member ids. There is a duplication of them where it adds a change with a member collection unavailable always followed by a MemberorderingChange
                changes = changes.Where(c => c.MemberID >= 0).ToList();
            }
            catch
            {
                throw;
            }

            return changes;
        }

        /// <summary>
        /// Reports column-axis changes. Dimension-level changes come first, followed by
        /// member-level changes per dimension. Ordering and tuple-list checks run only when no
        /// dimension was added, removed or made unavailable.
        /// </summary>
        private void CheckForColumnDimensionChanges(ViewDefinition activeVD, ViewDefinition persistVD, List<ConnectionChange> changes, Dictionary<long, string> dimDictionary, Dictionary<long, string> memberDictionary)
        {
            // Either definition lacking column DimensionIDs means nothing is reported for columns.
            if (persistVD.Definition.ColumnAxis?.DimensionIDs == null || activeVD.Definition.ColumnAxis?.DimensionIDs == null) return;

            var persistDimColIds = persistVD.Definition.ColumnAxis?.DimensionIDs.ToList();
            var activeDimColIds = activeVD.Definition.ColumnAxis?.DimensionIDs;
            var performMemberCheck = true;
            // Position i in the active axis is the dimension's slot in every active column tuple;
            // persistIndex is its slot in the persisted tuples.
            for (int i = 0; i < activeDimColIds.Length; i++)
            {
                var colDimId = activeDimColIds[i];

                if (!persistDimColIds.Contains(colDimId))
                {
                    //brand new column dimension (entire dimension added)
                    changes.Add(new ConnectionChange(Guid, ChangeType.ColumnDimensionAdded, colDimId, dimDictionary.ContainsKey(colDimId) ? dimDictionary[colDimId] : "Unknown Dimension"));
                    // A dimension-level change makes the later ordering and tuple comparisons
                    // meaningless, so they are turned off.
                    performMemberCheck = false;
                }
                else
                {
                    //case for existing column dimension: check member list changes
                    var persistIndex = persistDimColIds.IndexOf(colDimId);

                    // Collects the distinct member IDs at this dimension's slot. Example: tuples
                    // [[10,1],[11,1],[10,2]] with the dimension in slot 0 give [10, 11].
                    var activeMemberIds = activeVD.Definition.ColumnAxis?.DimensionMembersIDs.Select(x => x[i])
                                          .Distinct()
                                          .ToArray();

                    // Persisted IDs keep only positive values.
                    var persistedMemberIds = persistVD.Definition.ColumnAxis?.DimensionMembersIDs.Select(x => x[persistIndex])
                                                       .Distinct()
                                                       .Where(x => x > 0).ToArray();

                    //compare lists, return a list of target members that aren't in this list, return a list of members not in target list
                    CompareMemberLists((change, memberId, member) =>
                                                                {
                                                                    changes.Add(new ConnectionChange(Guid, change, colDimId, dimDictionary.ContainsKey(colDimId) ? dimDictionary[colDimId] : "Unknown Dimension", memberId, member));
                                                                },
                                                                activeMemberIds,
                                                                persistedMemberIds, memberDictionary);
                }
            }

            //any remaining dimensions in the persist I have to add as removed
            for (int i = 0; i < activeDimColIds.Length; i++)
            {
                var activeDimId = activeDimColIds[i];
                if (persistDimColIds.Contains(activeDimId))
                {
                    persistDimColIds.Remove(activeDimId);
                }
            }

            var activeRowDims = activeVD.Definition.RowAxis?.DimensionIDs;

            // A missing active page axis counts as no page dimensions.
            var activePageDims = activeVD.Definition.PageAxis?.Pages?.Select(p => p.DimensionID) ?? Enumerable.Empty<long>();

            // A dimension that left the columns but now sits on the active rows or pages is
            // reported as unavailable; otherwise it is reported as removed.
            persistDimColIds.ForEach(x =>
            {
                var changeType = ChangeType.ColumnDimensionRemoved;
                if (activeRowDims.Any(rowDim => rowDim == x)
                    || activePageDims.Any(pgDim => pgDim == x))
                {
                    changeType = ChangeType.ColumnDimensionUnavailable;
                }
                changes.Add(new ConnectionChange(Guid, changeType, x, dimDictionary.ContainsKey(x) ? dimDictionary[x] : string.Empty));
                performMemberCheck = false;
            });

            // The snapshot list was emptied of matches above, so the ordering check below reads
            // the IDs again from the definitions.
            if (!performMemberCheck) return;

            // Check if view column ordering has changed
            persistDimColIds = persistVD.Definition.ColumnAxis?.DimensionIDs.ToList();
            activeDimColIds = activeVD.Definition.ColumnAxis?.DimensionIDs;

            // Zip pairs dimensions by position, up to the shorter list; any mismatch means
            // reordering. Example: persisted [A, B] against active [B, A] gives
            // ColumnOrderingChanged.
            if (persistDimColIds.Zip(activeDimColIds, (dataID, dimID) => dataID != dimID).FirstOrDefault(x => x))
            {
                changes.Add(new ConnectionChange(Guid, ChangeType.ColumnOrderingChanged));
                performMemberCheck = false;
            }
            if (!performMemberCheck) return;
            // Same dimensions in the same order, so whole column tuples are compared next.
            CheckForDimensionMemberListChanges(
                (change, index, memberIds) => changes.Add(new ConnectionChange(Guid, change, index, memberIds)),
                DimensionAxis.Column,
                activeVD.Definition.ColumnAxis?.DimensionMembersIDs,
                persistVD.Definition.ColumnAxis?.DimensionMembersIDs);
        }

        /// <summary>
        /// Row counterpart of CheckForColumnDimensionChanges, with the same order of checks and the
        /// same early exits.
        /// </summary>
        private void CheckForRowDimensionChanges(ViewDefinition activeVD, ViewDefinition persistVD, List<ConnectionChange> changes, Dictionary<long, string> dimDictionary, Dictionary<long, string> memberDictionary)
        {
            if (persistVD.Definition.RowAxis?.DimensionIDs == null || activeVD.Definition.RowAxis?.DimensionIDs == null) return;

            var persistDimRowIds = persistVD.Definition.RowAxis?.DimensionIDs.ToList();
            var activeDimRowIds = activeVD.Definition.RowAxis?.DimensionIDs;
            var performMemberCheck = true;
            for (int i = 0; i < activeDimRowIds.Length; i++)
            {
                var rowDimId = activeDimRowIds[i];

                if (!persistDimRowIds.Contains(rowDimId))
                {
                    //brand new row dimension (entire dimension added)
                    changes.Add(new ConnectionChange(Guid, ChangeType.RowDimensionAdded, rowDimId, dimDictionary.ContainsKey(rowDimId) ? dimDictionary[rowDimId] : "Unknown Dimension"));
                    performMemberCheck = false;
                }
                else
                {
                    //case for existing row dimension: check member list changes
                    var persistIndex = persistDimRowIds.IndexOf(rowDimId);

                    var activeMemberIds = activeVD.Definition.RowAxis?.DimensionMembersIDs.Select(x => x[i])
                                                   .Distinct()
                                                   .ToArray();

                    // All distinct IDs at the persisted slot are compared, with no filter on their
                    // values.
                    var persistedMemberIds = persistVD.Definition.RowAxis?.DimensionMembersIDs.Select(x => x[persistIndex]).Distinct().ToArray();

                    //compare lists, return a list of target members that aren't in this list, return a list of members not in target list
                    CompareMemberLists((change, memberId, member) =>
                                                                {
                                                                    changes.Add(new ConnectionChange(Guid, change, rowDimId, dimDictionary.ContainsKey(rowDimId) ? dimDictionary[rowDimId] : "Unknown Dimension", memberId, member));
                                                                },
                                                                activeMemberIds,
                                                                persistedMemberIds, memberDictionary);
                }
            }

            //any remaining dimensions in the persist I have to add as removed
            for (int i = 0; i < activeDimRowIds.Length; i++)
            {
                var activeDimId = activeDimRowIds[i];
                if (persistDimRowIds.Contains(activeDimId))
                {
                    persistDimRowIds.Remove(activeDimId);
                }
            }

            var activeColDims = activeVD.Definition.ColumnAxis?.DimensionIDs;

            var activePageDims = activeVD.Definition.PageAxis?.Pages?.Select(p => p.DimensionID) ?? Enumerable.Empty<long>();

            // A dimension that left the rows but now sits on the active columns or pages is
            // reported as unavailable; otherwise it is reported as removed.
            persistDimRowIds.ForEach(x =>
            {
                var changeType = ChangeType.RowDimensionRemoved;
                if (activeColDims.Any(colDim => colDim == x)
                    || activePageDims.Any(pgDim => pgDim == x))
                {
                    changeType = ChangeType.RowDimensionUnavailable;
                }
                changes.Add(new ConnectionChange(Guid, changeType, x, dimDictionary.ContainsKey(x) ? dimDictionary[x] : string.Empty));
                performMemberCheck = false;
            });

            if (!performMemberCheck) return;

            // Check if view row ordering has changed
            persistDimRowIds = persistVD.Definition.RowAxis?.DimensionIDs.ToList();
            activeDimRowIds = activeVD.Definition.RowAxis?.DimensionIDs;

            // A positional mismatch over the common length means the row dimensions were
            // reordered.
            if (persistDimRowIds.Zip(activeDimRowIds, (dataID, dimID) => dataID != dimID).FirstOrDefault(x => x))
            {
                changes.Add(new ConnectionChange(Guid, ChangeType.RowOrderingChanged));
                performMemberCheck = false;
            }

            if (!performMemberCheck) return;

            // Compares whole row tuples, reporting added, removed and reordered tuples.
            CheckForDimensionMemberListChanges(
                                                (change, index, memberIds) => changes.Add(new ConnectionChange(Guid, change, index, memberIds)),
                                                DimensionAxis.Row,
                                                activeVD.Definition.RowAxis?.DimensionMembersIDs,
                                                persistVD.Definition.RowAxis?.DimensionMembersIDs);
        }

        /// <summary>
        /// Reports page-axis changes. Each active page dimension is either new or matched with the
        /// snapshot, and matched ones are removed from persistPageIds, so only dropped dimensions
        /// are left at the end.
        /// </summary>
        private void CheckForPageDimensionChanges(ViewDefinition activeVD, ViewDefinition persistVD, List<ConnectionChange> changes, IEnumerable<long> rowAndColDims, Dictionary<long, string> dimDictionary, Dictionary<long, string> memberDictionary)
        {
            // Both definitions need a page list; otherwise page changes are not reported.
            if (persistVD.Definition.PageAxis?.Pages == null) return;

            if (activeVD.Definition.PageAxis?.Pages == null) return;

            var persistPageDimIds = persistVD.Definition.PageAxis.Pages.Select(pgDim => pgDim.DimensionID);
            var activePageDimIds = activeVD.Definition.PageAxis.Pages.Select(pgDim => pgDim.DimensionID);

            var persistPageIds = persistPageDimIds.ToList();

            foreach (var pgDimId in activePageDimIds)
            {
                //brand new page dimension (entire dimension added)
                if (!persistPageIds.Contains(pgDimId))
                {
                    // rowAndColDims holds the persisted row and column dimensions. A new page
                    // dimension that was one of them counts as moved to the pages
                    // (PageDimensionAdded); otherwise it is PageDimensionIsNew.
                    if (rowAndColDims.Contains(pgDimId))
                    {
                        changes.Add(new ConnectionChange(Guid, ChangeType.PageDimensionAdded, pgDimId, dimDictionary.ContainsKey(pgDimId) ? dimDictionary[pgDimId] : "Unknown Dimension"));
                    }
                    else
                    {
                        changes.Add(new ConnectionChange(Guid, ChangeType.PageDimensionIsNew, pgDimId, dimDictionary.ContainsKey(pgDimId) ? dimDictionary[pgDimId] : "Unknown Dimension"));
                    }
                }
                else
                {
                    // Both lookups find an entry, because the dimension was taken from the active
                    // pages and confirmed in the persisted pages.
                    var activeMemberIds = activeVD.Definition.PageAxis.Pages.FirstOrDefault(d => d.DimensionID == pgDimId).DimensionMemberIDs;
                    var persistedMemberIds = persistVD.Definition.PageAxis.Pages.FirstOrDefault(d => d.DimensionID == pgDimId).DimensionMemberIDs;
                    var persistedSelMemberId = persistVD.Definition.PageAxis.Pages.FirstOrDefault(d => d.DimensionID == pgDimId).SelectedDimensionMemberID;

                    //compare lists, return a list of target members that aren't in this list, return a list of members not in target list
                    CompareMemberLists((change, memberId, member) =>
                                                                {
                                                                    changes.Add(new ConnectionChange(Guid, change, pgDimId, dimDictionary.ContainsKey(pgDimId) ? dimDictionary[pgDimId] : "Unknown Dimension", memberId, member));
                                                                },
                                                                activeMemberIds,
                                                                persistedMemberIds, memberDictionary, persistedSelMemberId);

                    //check if selected member has changed
                    var activeSelMemberId = ActivePageMemberByDimID != null && ActivePageMemberByDimID.ContainsKey(pgDimId) && ActivePageMemberByDimID[pgDimId] != null
                        ? ((IDimensionDataType)ActivePageMemberByDimID[pgDimId]).ID
                        : activeMemberIds.Any() ? activeMemberIds[0] : -1;

                    // -1 means nothing is selectable, which is reported as unavailable; any other
                    // differing ID is reported as a changed selection.
                    if (activeSelMemberId != persistedSelMemberId)
                    {
                        if (activeSelMemberId == -1)
                        {
                            changes.Add(new ConnectionChange(Guid, ChangeType.SelectedPageMemberUnavailable, pivotableID: pgDimId,
                                pivotableName: dimDictionary.ContainsKey(pgDimId) ? dimDictionary[pgDimId] : "Unknown Dimension", memberID: activeSelMemberId,
                                member: new DimensionMember { ID = activeSelMemberId, Name = memberDictionary.ContainsKey(activeSelMemberId) ? memberDictionary[activeSelMemberId] : "Unknown Dimension Member" }));
                        }
                        else
                        {
                            changes.Add(new ConnectionChange(Guid, ChangeType.SelectedPageMemberChanged, pivotableID: pgDimId,
                                pivotableName: dimDictionary.ContainsKey(pgDimId) ? dimDictionary[pgDimId] : "Unknown Dimension", memberID: activeSelMemberId,
                                member: new DimensionMember { ID = activeSelMemberId, Name = memberDictionary.ContainsKey(activeSelMemberId) ? memberDictionary[activeSelMemberId] : "Unknown Dimension Member" }));
                        }
                    }


                    // Marks this persisted dimension as matched, so the pass below skips it.
                    persistPageIds.Remove(pgDimId);
                }
            }

            // Dimensions that left the pages are reported as unavailable when they are among the
            // persisted row or column dimensions, and as removed otherwise.
            persistPageIds.ForEach(
                x =>
                    {
                        var changeType = ChangeType.PageDimensionRemoved;
                        if (rowAndColDims.Contains(x))
                        {
                            changeType = ChangeType.PageDimensionUnavailable;
                        }

                        changes.Add(new ConnectionChange(Guid, changeType, x, dimDictionary.ContainsKey(x) ? dimDictionary[x] : "Unknown Dimension"));
                    });
        }

        /// <summary>
        /// Reports member-level differences for one dimension: persisted members that are gone, and
        /// active members that are new.
        /// </summary>
        private static void CompareMemberLists(Action<ChangeType, long, IDimensionMetaData> addToChanges, IEnumerable<long> activeMemberIds, IEnumerable<long> persistMemberIds, Dictionary<long, string> memberDictionary, long? selectedPageMemberId = null)
        {
            // With no active members, every persisted member is reported as gone. The persisted
            // selected page member is reported as PageMemberUnavailable; the others are
            // MemberRemoved.
            if (activeMemberIds == null || !activeMemberIds.Any())
            {
                foreach (var x in persistMemberIds)
                {
                    addToChanges((selectedPageMemberId.HasValue && selectedPageMemberId.Value == x) ? ChangeType.PageMemberUnavailable : ChangeType.MemberRemoved, x,
                        new DimensionMember { ID = x, Name = memberDictionary.ContainsKey(x) ? memberDictionary[x] : "Unknown Dimension Member" });
                }

                return;
            }

            // Check for duplicates.  Duplicate members aren't allowed in views or member lists and users should be advised not to proceed
            var duplicates = activeMemberIds
                                             .GroupBy(x => x)
                                             .Where(g => g.Count() > 1);

            if (duplicates != null && duplicates.Any()) return;

            // Copied because matched IDs are removed one by one, and the caller's sequence must
            // not change.
            var tempActiveList = activeMemberIds.ToList();

            //for membership purposes need a copy of the list
            foreach (var x in persistMemberIds)
            {
                // Each persisted ID uses up one matching active occurrence. Example: persisted [1,
                // 2, 3] against active [2, 3, 4] reports 1 as gone and leaves [4].
                if (!tempActiveList.Contains(x))
                {
                    addToChanges((selectedPageMemberId.HasValue && selectedPageMemberId.Value == x) ? ChangeType.PageMemberUnavailable : ChangeType.MemberRemoved, x,
                        new DimensionMember { ID = x, Name = memberDictionary.ContainsKey(x) ? memberDictionary[x] : "Unknown Dimension Member" });
                }
                else
                {
                    tempActiveList.Remove(x);
                }
            }

            //anything left on the active list I want to add (order isn't important at this point
            foreach (var x in tempActiveList)
            {
                addToChanges(ChangeType.MemberIsNewAndSelected, x, new DimensionMember { ID = x, Name = memberDictionary.ContainsKey(x) ? memberDictionary[x] : "Unknown Dimension Member" });
            }
        }

        /// <summary>
        /// Compares the order of the persisted list with the order of the new list and reports,
        /// through 'addToChanges', the members whose relative position has moved.
        /// </summary>
        /// <param name="addToChanges">Method to inform caller of a moved member</param>
        /// <param name="persistList">The original list, generally the persisted one.</param>
        /// <param name="quatavioList">The new list, generally the one from the model.</param>
        internal static void CheckMemberOrder(Action<long> addToChanges, IEnumerable<long> persistList, IEnumerable<long> quatavioList)
        {
            // A null new list reports nothing, and this happens before the argument checks below.
            if (quatavioList == null) return;

            if (addToChanges == null) throw new ArgumentNullException(nameof(addToChanges));

            if (persistList == null) throw new ArgumentNullException(nameof(persistList));

            // Despite its name, this maps each ID of the new list to its position there. A
            // repeated ID in that list makes ToDictionary throw.
            var persistedIdsToIndex = quatavioList.Select((item, index) => new { item, index }).ToDictionary(x => x.item, x => (index: (long)x.index, dimId: x.item));

            // Runs of persisted members whose new-list positions are consecutive and ascending;
            // members inside one run kept their relative order.
            var persistedIdsInConsecutiveChucks = new LinkedList<LinkedList<(long memberId, long index)>>();

            // Persisted members that are absent from the new list are skipped and never reported.
            foreach (var pMember in persistList)
            {
                if (persistedIdsToIndex.ContainsKey(pMember))
                {
                    var quatavioRecord = persistedIdsToIndex[pMember];

                    // A new run starts when there is none yet or when this position is not exactly
                    // one past the previous one. Example: persisted [A, B, C, D] with new [C, D,
                    // A, B] has positions 2, 3, 0, 1, giving the runs [A, B] and [C, D].
                    if (persistedIdsInConsecutiveChucks.Count == 0
                        || persistedIdsInConsecutiveChucks.Last.Value.Last.Value.index != quatavioRecord.index - 1)
                    {
                        persistedIdsInConsecutiveChucks.AddLast(new LinkedList<(long memberId, long index)>());
                        persistedIdsInConsecutiveChucks.Last.Value.AddFirst((quatavioRecord.dimId, quatavioRecord.index));
                    }
                    else
                    {
                        persistedIdsInConsecutiveChucks.Last.Value.AddLast((quatavioRecord.dimId, quatavioRecord.index));
                    }
                }
            }

            {
                // lastNodeValue is the next expected new-list position, starting at 0. The loop
                // ends with one run left, which is never reported.
                long lastNodeValue = 0;
                while (persistedIdsInConsecutiveChucks.Count > 1)
                {
                    var countOfMembersBefore = 0;
                    var listToSkip = Enumerable.Empty<LinkedListNode<LinkedList<(long memberId, long index)>>>();

                    var firstNode = persistedIdsInConsecutiveChucks.First;
                    // Finds the run that starts at the expected position, counting the members in
                    // the runs passed on the way; it stops at the last run if none matches.
                    while (firstNode.Value.First.Value.index != lastNodeValue && firstNode.Next != null)
                    {
                        countOfMembersBefore += firstNode.Value.Count;
                        listToSkip = listToSkip.Append(firstNode);
                        firstNode = firstNode.Next;
                    }

                    // The expected run is already first, so it is in place: drop it and expect the
                    // position after its end.
                    if (countOfMembersBefore == 0)
                    {
                        //First Element will not need adjustment
                        persistedIdsInConsecutiveChucks.Remove(firstNode);
                        lastNodeValue = firstNode.Value.Last.Value.index + 1; //next value to use to compare will be one above the last value
                    }
                    else if (countOfMembersBefore >= firstNode.Value.Count)
                    {
                        //in this batch all need to be adjusted
                        persistedIdsInConsecutiveChucks.Remove(firstNode);
                        foreach (var x in firstNode.Value)
                        {
                            addToChanges(x.memberId);
                        }

                        lastNodeValue = firstNode.Value.Last.Value.index + 1;
                    }
                    else
                    {
                        //in this case the ones being skipped need to be adjusted
                        foreach (var x in listToSkip)
                        {
                            persistedIdsInConsecutiveChucks.Remove(x);
                            foreach (var y in x.Value)
                            {
                                addToChanges(y.memberId);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the entries of dicA whose keys are not in dicB, with dicA's values; the values
        /// are never compared.
        /// </summary>
        public static void DictionaryExceptAnotherIgnoreValue<K, V>(IDictionary<K, V> dicA, IDictionary<K, V> dicB, out Dictionary<K, V> dicAExceptB)
        {
            dicAExceptB = new Dictionary<K, V>();
            foreach (var kvp in dicA)
            {
                if (!dicB.ContainsKey(kvp.Key))
                {
                    dicAExceptB[kvp.Key] = kvp.Value;
                }
            }
        }

        /// <summary>
        /// Walks both dictionaries in enumeration order. dicAdded holds entries that are only in
        /// the actual list, and dicRemoved holds those only in the persisted list. The two totals
        /// shift positions past the extra lines, and the method returns false on the first pair
        /// whose shifted positions disagree.
        /// </summary>
        private static bool CheckListOrder(Dictionary<SeedFactorHash<long>, int> dicPersisted, Dictionary<SeedFactorHash<long>, int> dicActual, Dictionary<SeedFactorHash<long>, int> dicAdded, Dictionary<SeedFactorHash<long>, int> dicRemoved)
        {
            var persistedArray = dicPersisted.ToArray();
            var actualArray = dicActual.ToArray();
            var added = dicAdded;
            var removed = dicRemoved;

            int totalRemoved = 0;
            int totalAdded = 0;

            for (int indexPersist = 0, indexActual = 0; indexPersist < persistedArray.Length && indexActual < actualArray.Length; indexPersist++, indexActual++)
            {
                var persistedListPair = persistedArray[indexPersist];
                var actualPair = actualArray[indexActual];

                // An added actual line must sit at the shifted position of the persisted line it
                // is paired with. Holding back indexPersist makes that persisted line meet the
                // next actual line. Example: persisted [X0, Y1] against actual [X0, Z1, Y2], where
                // Z is added, gives 1 == 1, and then Y checks 1+1 == 2+0.
                if (added.ContainsKey(actualPair.Key))
                {
                    if (added[actualPair.Key] + totalAdded != persistedListPair.Value + totalRemoved)
                    {
                        return false;
                    }

                    totalRemoved++;
                    indexPersist--;
                    continue;
                }

                // Mirror of the case above: a persisted-only line is checked at its shifted
                // position, and the actual index is held back.
                if (removed.ContainsKey(persistedListPair.Key))
                {
                    if (removed[persistedListPair.Key] + totalRemoved != actualPair.Value + totalAdded)
                    {
                        return false;
                    }

                    totalAdded++;
                    indexActual--;
                    continue;
                }

                // Matching lines must have equal key hash codes and equal shifted positions.
                if (persistedListPair.Key.GetHashCode() != actualPair.Key.GetHashCode() || persistedListPair.Value + totalRemoved != actualPair.Value + totalAdded)
                {
                    return false;
                }
            }

            // True once the shorter list is exhausted without a mismatch; trailing entries of the
            // longer list are not examined.
            return true;
        }
        /// <summary>
        /// Treats pairs as equal when their IDs match, whatever the names, so Distinct keeps the
        /// first name seen for each ID.
        /// </summary>
        private class dimensionKvpComparer : IEqualityComparer<KeyValuePair<long, string>>
        {
            public bool Equals(KeyValuePair<long, string> x, KeyValuePair<long, string> y)
            {
                return y.Key.Equals(x.Key);
            }

            public int GetHashCode(KeyValuePair<long, string> obj)
            {
                return obj.Key.GetHashCode();
            }
        }
    }
}
