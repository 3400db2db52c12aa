/*
 * Defines an abstract connection that holds a view's page, row and column dimension layout, the
 * active page member for each dimension, and its refresh and history state. Change reports, data
 * updates, copying and remapping are left to subclasses. SetPersistentData turns the live
 * dimension dictionaries into serializable snapshots. On load, setting PersistentPageData builds a
 * fallback map of active page members, so ActivePageMemberByDimID has an answer before live data
 * arrives. Marking a remap also marks a refresh, and clearing the refresh clears the remap;
 * changes to active pages and history raise DataChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using Dorrilia.CoreLib;
using Dorrilia.Integrations.Common;
using Dorrilia.Integrations.Common.Extensions;
using Dorrilia.Integrations.Connection.Exceptions;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Integrations.Connection.Persistence;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Models.Formatting;
using Dorrilia.Spreadsheet;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using TextType = Dorrilia.Plugins.Data.Models.Formatting.Text.TextType;
using NumberType = Dorrilia.Plugins.Data.Models.Formatting.Number.NumberType;
using TimespanType = Dorrilia.Plugins.Data.Models.Formatting.Timespan.TimespanType;

namespace Dorrilia.Integrations.Connection
{
    /// <summary>
    /// Base for connections: it stores identity (workspace, model, module, sheet), the pivot layout
    /// and its persisted form, while subclasses decide what changed and how data is reloaded.
    /// </summary>
    public abstract class DorriliaConnection : IConnection, IHasGuid, IHasModelId, IHasWorkspaceId, IHasSheetId
    {
        /// <summary>
        /// Live map from dimension ID to its active page member. Subclasses can write this field
        /// directly, which skips the DataChanged event that the ActivePageMemberByDimID setter
        /// raises.
        /// </summary>
        protected IDictionary<long, IDimensionMetaData> _actPageMemberByDimID;

        /// <summary>
        /// Default version used when creating a new connection. This won't change.
        /// A default version is required to load connections from Dorrilia Document Data (ADD)
        /// </summary>
        public static Version DefaultVersion = _defaultVersion ?? (_defaultVersion = Assembly.GetAssembly(typeof(DorriliaConnection)).GetName().Version);

        /// <summary>
        /// The default version as a string.
        /// </summary>
        public static string DefaultVersionString = DefaultVersion.ToString();
        private static readonly Version _defaultVersion;

        /// <summary>
        /// Backing field for PersistentPageData; its setter keeps _persistentActPageMemberByDimID
        /// in step with it.
        /// </summary>
        private IEnumerable<PageConnectionGroup> _persistentPageData;

        /// <summary>
        /// Active page members rebuilt from the persisted page groups; the ActivePageMemberByDimID
        /// getter reads this only when the live map is null.
        /// </summary>
        private IDictionary<long, IDimensionMetaData> _persistentActPageMemberByDimID;

        private bool _needsRefresh;

        private bool _justRemapped;
        public abstract long ViewID { get; set; }

        public abstract string ViewName { get; set; }

        /// <summary>
        /// Subclasses compare current and stored layout here; CheckIfPivotIsRequired requests the
        /// full report and passes it to CheckMajorChanges.
        /// </summary>
        public abstract List<ConnectionChange> GenerateChangeReport(bool pageDimsOnly = false);

        public abstract bool CheckMajorChanges(List<ConnectionChange> changes);

        public abstract void ClearDimensionAndMemberData(bool callDataChanged);

        public abstract void UpdateData(Dictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> colDimensions, IDictionary<long, IDimensionMetaData> activePageMemberByDimID, bool callUpdateTrigger);

        public abstract void SetActivePageMember(long dimensionId, IDimensionMetaData member);

        public abstract DorriliaConnection CreateCopy();

        public abstract DorriliaConnection CreateClone();

        public abstract DorriliaConnection Remap(string newQUATAVIOHash, Guid? newWorkspaceId, string newWorkspaceName, Guid? newModelId, string newModelName, long? newModuleId, string newModuleName, long? newViewId, string newViewName);

        public abstract IEnumerable<IEnumerable<IDimensionMetaData>> GetRowHeadersMetaData();
        public abstract IEnumerable<IEnumerable<IDimensionMetaData>> GetColumnHeadersMetaData();
        public abstract IEnumerable<IEnumerable<IDimensionMetaData>> GetPagesMetaData();

        [JsonIgnore]
        public abstract long RowHeadersCount { get; }

        [JsonIgnore]
        public abstract long ColumnHeadersCount { get; }

        [JsonIgnore]
        public abstract int MinimumDescriptionHeight { get; }

        public event NeedsRefreshStateChangedEventHandler NeedsRefreshStateChanged;

        public event DataChangedEventHandler DataChanged;

        protected virtual void OnDataChanged()
        {
            // Raised with no payload; listeners must read the connection's state themselves.
            DataChanged?.Invoke(this);
        }

        protected virtual void OnNeedsRefresh(bool needsRefresh)
        {
            // The NeedsRefresh and JustRemapped setters raise NeedsRefreshStateChanged directly,
            // so an override of this method is not called from them.
            NeedsRefreshStateChanged?.Invoke(this, needsRefresh);
        }

        #region Serialized Properties
        #region JSON

        [JsonProperty("$type", Order = -2)]
        public string JsonTypeName => (GetType().FullName + ", " + GetType().Assembly.GetName().Name) !;

        [JsonIgnore]
        public bool NeedsRefresh
        {
            get => _needsRefresh;
            set
            {
                // Clearing the refresh flag also clears JustRemapped; this cannot loop because
                // JustRemapped only writes NeedsRefresh when set to true.
                if (!value)
                {
                    JustRemapped = false;
                }

                // Only a repeated true is suppressed. Assigning false always raises the event,
                // even when the flag was already false.
                if ((_needsRefresh == value) & value)
                {
                    return;
                }

                _needsRefresh = value;
                NeedsRefreshStateChanged?.Invoke(this, _needsRefresh);
            }
        }

        public bool JustRemapped
        {
            get => _justRemapped;
            set
            {
                // A remap always implies a refresh; NeedsRefresh is set first, so listeners may
                // receive two events, one for the refresh and then one for the remap.
                if (value)
                {
                    NeedsRefresh = true;
                }

                if (_justRemapped == value)
                {
                    return;
                }

                _justRemapped = value;
                // The event carries the remap flag here, not the refresh flag, so a listener sees
                // false when JustRemapped is cleared.
                NeedsRefreshStateChanged?.Invoke(this, _justRemapped);
            }
        }

        [JsonIgnore]
        public IDictionary<IPivotable, IList<IDimensionMetaData>> PageDimensions { get; set; }

        [JsonIgnore]
        public IDictionary<IPivotable, IList<IDimensionMetaData>> RowDimensions { get; set; }

        [JsonIgnore]
        public IDictionary<IPivotable, IList<IDimensionMetaData>> ColumnDimensions { get; set; }

        //Gets pulled from the different dictionaries.
        [JsonIgnore]
        public (IPivotable pivot, IList<IDimensionMetaData> dimensions) LineItemsAsDimension
            =>
                RowDimensions.DefaultIfEmpty().Union(ColumnDimensions.DefaultIfEmpty()).Union(PageDimensions.DefaultIfEmpty())
                   .Where(
                        item => item.Key != null && item.Key.ID == ModuleID
                    ).Select(
                       item => (item.Key, item.Value)
                    ).FirstOrDefault();

        /// <summary>
        /// Null-tolerant check: true as soon as any of the three layouts has at least one pivot.
        /// </summary>
        public bool HasDimensions()
        {
            if (PageDimensions != null && PageDimensions.Any())
            {
                return true;
            }

            if (RowDimensions != null && RowDimensions.Any())
            {
                return true;
            }

            return ColumnDimensions != null && ColumnDimensions.Any();
        }

        /// <summary>
        /// Serialized under the key "QUATAVIO"; "unknown" is kept when no value is assigned.
        /// </summary>
        [JsonProperty("QUATAVIO")]
        [Obsolete]
        public string QUATAVIOHash { get; set; } = "unknown";

        /// <summary>
        /// Last time the connection was refreshed.
        /// </summary>
        public DateTime LastRefreshed { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Unique Identifier for this connection.
        /// </summary>
        public virtual Guid ID { get; set; } = Guid.NewGuid();

        public Guid WorkspaceID { get; set; }

        public string WorkSpaceName { get; set; } = string.Empty;

        public Guid ModelID { get; set; }

        public string ModelName { get; set; } = string.Empty;

        /// <summary>
        /// -1 stands for no module; LineItemsAsDimension compares pivot IDs against this value.
        /// </summary>
        public long ModuleID { get; set; } = -1;

        public string ModuleName { get; set; } = string.Empty;

        [JsonIgnore]
        public IDictionary<long, IDimensionMetaData> ActivePageMemberByDimID
        {
            // The live map wins; when it is null, the map rebuilt from PersistentPageData is
            // returned, which may also be null.
            get => _actPageMemberByDimID ?? _persistentActPageMemberByDimID;
            set
            {
                //NOTE: We may not need to call OnDataChanged every time it's set... but, to be safe for now.
                _actPageMemberByDimID = value;
                // Every assignment raises DataChanged, including null, which makes the getter fall
                // back to the persisted map.
                OnDataChanged();
            }
        }

        private string _version = DefaultVersionString;
        /// <summary>
        /// Current version of the connection.
        /// </summary>
        public string Version
        {
            get => _version;
            // Goes through the virtual SetVersion so subclasses can react to version changes,
            // including those made during deserialization.
            set => SetVersion(value);
        }

        [JsonProperty("QueryRowData")]
        public virtual IEnumerable<IGrouping<long, (long dim, bool selected, int? format, long? subFormat)>> PersistentRowData { get; set; }

        [JsonProperty("QueryColumnData")]
        public virtual IEnumerable<IGrouping<long, (long dim, bool selected, int? format, long? subFormat)>> PersistentColumnData { get; set; }

        [JsonProperty("QueryPageData")]
        public IEnumerable<PageConnectionGroup> PersistentPageData
        {
            get => _persistentPageData;
            set
            {
                // The persisted active pages are rebuilt only when a different collection instance
                // is assigned; assigning null clears them.
                if (!ReferenceEquals(value, _persistentPageData))
                {
                    _persistentPageData = value;
                    _persistentActPageMemberByDimID = GeneratedPersistedActivePages(value);
                }
            }
        }

        protected virtual void SetVersion(string version)
        {
            _version = version;
        }

        public KeyValuePair<bool, KeyValuePair<DateTime?, bool>> ConvertedFromLegacy { get; set; }

        public List<ConnectionHistoryEntry> ConnectionHistory { get; set; }

        /// <summary>
        /// Checks to see if the version of the connection supplied to this object was different before adding to the ConnectionHistory
        /// </summary>
        /// <param name="versionFrom"></param>
        public void CheckAndAddConnectionHistoryEntry(string versionFrom)
        {
            // An entry is added only for a non-empty source version that DorriliaConnectionHistory
            // reports as different from the assembly's DefaultVersionString.
            if (!string.IsNullOrEmpty(versionFrom) && DorriliaConnectionHistory.IsConnectionChanged(versionFrom, DefaultVersionString))
            {
                AddConnectionHistoryEntry(versionFrom);
            }
        }

        /// <summary>
        /// Add a new history entry to this connection.
        /// </summary>
        /// <param name="versionFrom"></param>
        private void AddConnectionHistoryEntry(string versionFrom)
        {
            if (ConnectionHistory == null)
            {
                // The history list is created lazily, so ConnectionHistory stays null on
                // connections that never recorded a version change.
                ConnectionHistory = new List<ConnectionHistoryEntry>();
            }

            if (!string.IsNullOrEmpty(versionFrom))
            {
                // Each entry records the current local time, the old version and
                // DefaultVersionString as the new version, then DataChanged is raised so the
                // change is saved.
                ConnectionHistory.Add(new ConnectionHistoryEntry(DateTime.Now, versionFrom, DefaultVersionString));
                OnDataChanged();
            }
        }

        /// <summary>
        /// Method to generate change report and check for major changes
        /// </summary>
        /// <param name="changes"></param>
        /// <returns></returns>
        public virtual bool CheckIfPivotIsRequired(out List<ConnectionChange> changes)
        {
            // Always asks for the full report (pageDimsOnly false), so row and column changes
            // count as well as page changes.
            changes = GenerateChangeReport();
            return CheckMajorChanges(changes);
        }
        #endregion

        #region Transient Properties

        // These values are added to the doc outside of the internal object.
        public virtual bool IsWritable { get; set; }
        public virtual Guid? GroupId { get; set; }
        public bool IsMultiSheet { get; set; }
        public bool IsGroupSynchronized { get; set; }
        [JsonIgnore]
        public long SheetId { get; set; }

        #endregion

        #region Un-Serialized Properties

        /// <summary>
        /// Null when there is no active page map, live or persisted; null members are skipped, so
        /// the result can hold fewer IDs than there are page dimensions.
        /// </summary>
        public IEnumerable<long> GetSelectedPageMembersIds() => ActivePageMemberByDimID?.Values.Where(x => x != null).Select(x => x.ID);

        public virtual void SetPersistentData()
        {
            // If any of the three live dictionaries is null, the helper returns the current
            // persistent values, so this call writes them back unchanged.
            var (pageConnectionGroups, rowData, columnData) = GetPageRowColumnDataLists();
            PersistentPageData = pageConnectionGroups;
            PersistentRowData = rowData;
            PersistentColumnData = columnData;
        }

        protected (IEnumerable<PageConnectionGroup> pageConnectionGroups, IEnumerable<IGrouping<long, (long dim, bool selected, int? format, long? subFormat)>> rowData,
               IEnumerable<IGrouping<long, (long dim, bool selected, int? format, long? subFormat)>> columnData) GetPageRowColumnDataLists()
        {
            //Those are all the properties supposed to be serializable at DS level and deserializable at Excel level. 
            //This will be used when feeding the persistent data in this library.
            if (PageDimensions != null && RowDimensions != null && ColumnDimensions != null)
            {
                // GetPageDataLists can throw NoDimensionMemberSelectedException, and then nothing
                // is persisted.
                var pages = GetPageDataLists();
                // Each row pivot becomes a group keyed by its deconstructed id, holding one (id,
                // selected, format, subFormat) tuple per member. Format and subFormat are filled
                // only for LineItem members and are null otherwise, and a null member list gives
                // an empty group. The outer ToList evaluates now, so the snapshot does not follow
                // later changes to RowDimensions.
                var rowData = RowDimensions.Select(
                     dim =>
                     {
                         (long id, var dataTypes) = dim;

                         //Forced to create a list, the select linq lazy loading is not returning an enumerable
                         var metaDataList = dataTypes?.Select(x => (id: x!.ID, isSelected: x.IsSelected,
                                                                    format: (int?) (x as LineItem)?.Format.DataType,
                                                                    subFormat: (x as LineItem)?.Format.GetSubType()))
                                                     .ToList();
                         return new Grouping<long, (long dim, bool selected, int? format, long? subFormat)>(id, metaDataList ?? new List<(long dim, bool selected, int? format, long? subFormat)>());
                     }).ToList();
                // Same shape as the row snapshot, built from ColumnDimensions.
                var columnData = ColumnDimensions.Select(
                    dim =>
                    {
                        (long id, var dataTypes) = dim;
                        //Forced to create a list, the select linq lazy loading is not returning an enumerable
                        var metaDataList = dataTypes?.Select(
                             x => (id: x!.ID, isSelected: x.IsSelected,
                                   format: (int?) (x as LineItem)?.Format.DataType,
                                   subFormat: (x as LineItem)?.Format.GetSubType())).ToList();

                        return new Grouping<long, (long dim, bool selected, int? format, long? subFormat)>(id, metaDataList ?? new List<(long dim, bool selected, int? format, long? subFormat)>());
                    }).ToList();

                return (pages, rowData, columnData);
            }

            // Fallback when any live layout is missing, for example right after deserialization:
            // the stored data passes through untouched.
            return (PersistentPageData, PersistentRowData, PersistentColumnData);
        }

        public IEnumerable<PageConnectionGroup> GetPageDataLists()
        {
            // A null page layout yields null rather than an empty list, and SetPersistentData
            // would then store null page data.
            if (PageDimensions == null) return null;
            var pageGroupCollection = new List<PageConnectionGroup>(PageDimensions.Count);
            foreach (var pageDim in PageDimensions)
            {
                // A page dimension missing from the map, or mapped to a null value, falls back to
                // the first selected member.
                var activePageMember = ActivePageMemberByDimID?.FirstOrDefault(x => x.Key == pageDim.Key.ID).Value;
                // Example: page dimension 7 has members A (not selected) and B (selected), and the
                // map has no entry for 7; then B becomes the active member.
                activePageMember ??= pageDim.Value.FirstOrDefault(m => m.IsSelected);

                // A dimension with members but no selection stops the whole build; a dimension
                // with no members is skipped and gets no group.
                if (activePageMember == null && pageDim.Value.Any())
                {
                    throw new NoDimensionMemberSelectedException(pageDim.Key);
                }

                if (activePageMember != null)
                {
                    // The group stores the dimension's ID and name, the active member's ID and its
                    // Label (or Name when Label is null), plus tuples for all members in the same
                    // shape as the row and column snapshots.
                    pageGroupCollection.Add(new PageConnectionGroup(pageDim.Key.ID, pageDim.Key.Name,
                                                                    activePageMember.ID,
                                                                    activePageMember.Label ?? activePageMember.Name,
                                                                    pageDim.Value?.Select(
                                                                               m => (
                                                                                        id: m.ID,
                                                                                        isSelected: m.IsSelected,
                                                                                        format: (int?) (m as LineItem)?.Format.DataType,
                                                                                        subFormat: (m as LineItem)?.Format.GetSubType()))
                                                                           .ToList()));
                }
            }

            return pageGroupCollection;
        }

        /// <summary>
        /// Should only be called from the property setter.
        /// </summary>
        /// <returns></returns>
        private IDictionary<long, IDimensionMetaData> GeneratedPersistedActivePages(IEnumerable<PageConnectionGroup> persistentPages)
        {
            // ToDictionary throws if two groups share a Key, so each persisted page group must
            // have a distinct key.
            if (persistentPages == null) return null;

            return persistentPages.ToDictionary(x => x.Key, x => (IDimensionMetaData) new DummyMetaData(x));
        }
        #endregion
        #endregion

        /// <summary>
        /// I. The initialization function of the class.
        /// </summary>
        protected DorriliaConnection() { }

        public Guid ModelId => ModelID;

        public Guid WorkspaceId => WorkspaceID;

        /// <summary>
        /// Combines the connection ID with the sheet ID through the Xor and ToGuid extensions, so
        /// one connection placed on different sheets yields different values.
        /// </summary>
        public Guid Guid => this.ID.Xor(((IHasSheetId) this).SheetId.ToGuid());

        public string Name => this.ModuleName;

        #region Private Classes
        private class DummyMetaData : IDimensionMetaData
        {
            [SuppressMessage("ReSharper", "ImpureMethodCallOnReadonlyValueField", Justification = "Ignored")]
            public DummyMetaData(PageConnectionGroup pageConnectionGroup)
            {
                ID = pageConnectionGroup.SelectedMemberId;
                Name = pageConnectionGroup.SelectedMemberName;
                Label = Name;
                IsSelected = true;
            }

            public long ID { get; set; }

            public DataType? DataType => null;

            public NumberType? NumberType => null;

            public TextType? TextType => null;

            public TimespanType? TimespanType => null;

            public long? DimensionAid => null;

            public string Name { get; set; }

            public string Label { get; set; }

            public bool IsSelected { get; set; }

            public long? ParentID
            {
                // ParentID, Depth and CompareTo throw, so code reading active page members must
                // not use them while the persisted fallback is in effect.
                get => throw new NotImplementedException();
                set => throw new NotImplementedException();
            }

            public int Depth
            {
                get => throw new NotImplementedException();
                set => throw new NotImplementedException();
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public int CompareTo(IDimensionDataType other) => throw new NotImplementedException();

            public bool Equals(IDimensionDataType other) => ID.Equals(other.ID);
        }
        #endregion
    }
}
