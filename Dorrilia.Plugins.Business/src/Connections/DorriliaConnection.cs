using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dorrilia.CoreLib;
using Dorrilia.Plugins.Business.Exceptions;
using Dorrilia.Plugins.Business.Persistence;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Models.Formatting;
using Dorrilia.Plugins.Data.Models.Formatting.Number;
using Dorrilia.Plugins.Data.Models.Formatting.Text;
using Dorrilia.Plugins.Data.Models.Formatting.Timespan;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Business.Connections
{
    /// <summary>
    /// A connection that knows how to filter and retrieve Dorrilia data.
    /// </summary>
    public abstract class DorriliaConnection
    {
        #region Events

        /// <summary>
        /// Occurs when indicating a refresh is needed.
        /// </summary>
        public event NeedsRefreshStateChangedEventHandler NeedsRefreshStateChanged;

        /// <summary>
        /// Occurs when the data has changed (including the initial retrieve)
        /// </summary>
        public event DataChangedEventHandler DataChanged;

        #endregion

        #region Protected Fields

        /// <summary>
        /// The currently selected page members for each dimension.
        /// There must be one member selected for each page dimension.
        /// </summary>
        /// <remarks>[Dimension Id, Selected page member]</remarks>
        protected IDictionary<long, IDimensionMetaData> _actPageMemberByDimID;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DorriliaConnection"/> class.
        /// </summary>
        protected DorriliaConnection() {}

        #endregion

        #region Properties

        /// <summary>
        /// UID used to Identify a workbook selection
        /// </summary>
        public virtual Guid ID { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Assigned version of the class for deserialization (if need be)
        /// </summary>
        public string Version
        {
            get => _version;
            // Writes, including those made during JSON deserialisation, go through the virtual
            // SetVersion, so derived classes control how the value is stored.
            set => this.SetVersion(value);
        }

        /// <summary>
        /// Type of the serialized instance, as recognized by the Dorrilia Excel Add-In.
        /// </summary>
        [JsonProperty("$type", Order = -2)]
        public string JsonTypeName => String.Format("{0}, {1}", this.GetType().FullName, this.GetType().Assembly.GetName().Name);

        /// <summary>
        /// Check this boolean to see if this collection is in a refreshable state (view ID changed...etc.)
        /// </summary>
        [JsonIgnore]
        public bool NeedsRefresh
        {
            get => _needsRefresh;
            set
            {
                // The early return applies only when the flag is already true and is set to true
                // again. Setting false while it is already false still raises
                // NeedsRefreshStateChanged, so subscribers must tolerate repeated false
                // notifications.
                if (_needsRefresh == value && value) return;
                _needsRefresh = value;
                NeedsRefreshStateChanged?.Invoke(this, _needsRefresh);
            }
        }

        /// <summary>
        /// Multi-Dimensional list of dimensions for page. Dimension IDs are the order with pivot subtypes.
        /// </summary>
        [JsonIgnore]
        public IDictionary<IPivotable, IList<IDimensionMetaData>> PageDimensions { get; set; }

        /// <summary>
        /// Multi-Dimensional list of dimensions for rows. Dimension IDs are the order with pivot subtypes.
        /// </summary>
        [JsonIgnore]
        public IDictionary<IPivotable, IList<IDimensionMetaData>> RowDimensions { get; set; }

        /// <summary>
        /// Multi-Dimensional list of dimensions for columns. Dimension IDs are the order with pivot subtypes.
        /// </summary>
        [JsonIgnore]
        public IDictionary<IPivotable, IList<IDimensionMetaData>> ColumnDimensions { get; set; }

        /// <summary>
        /// Gets the first instance of where the line items appear (page, rows, columns)
        /// </summary>
        [JsonIgnore]
        public (IPivotable KeyPivotable, IList<IDimensionMetaData> Members) LineItemsAsDimension =>
            RowDimensions.DefaultIfEmpty()
                .Union(ColumnDimensions.DefaultIfEmpty())
                .Union(PageDimensions.DefaultIfEmpty()).Where(item => item.Key != null && item.Key.ID == ModuleID)
                .Select(item => (item.Key, item.Value)).FirstOrDefault();

        /// <summary>
        /// Method to detect whether any of the page, row or column dimensions hold data
        /// </summary>
        public bool HasDimensions()
        {
            // A null dimension dictionary counts the same as an empty one.
            if ((this.PageDimensions != null && this.PageDimensions.Any()) ||
                (this.RowDimensions != null && this.RowDimensions.Any()) ||
                (this.ColumnDimensions != null && this.ColumnDimensions.Any()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Field to indicate the workspace currently associated with this connection
        /// </summary>
        public Guid WorkspaceID { get; set; }

        /// <summary>
        /// Field to indicate the model currently associated with this connection
        /// </summary>
        public Guid ModelID { get; set; }

        /// <summary>
        /// Field to indicate the workspace name currently associated with this connection
        /// </summary>
        public string WorkSpaceName { get; set; } = String.Empty;

        /// <summary>
        /// Field to indicate the model name currently associated with this connection
        /// </summary>
        public string ModelName { get; set; } = String.Empty;

        /// <summary>
        /// Field to indicate the module currently associated with this connection
        /// </summary>
        public long ModuleID { get; set; } = -1L;

        /// <summary>
        /// Field to indicate the module name currently associated with this connection
        /// </summary>
        public string ModuleName { get; set; } = String.Empty;

        /// <summary>
        /// The currently selected page members for each dimension.
        /// There must be one member selected for each page dimension.
        /// </summary>
        /// <remarks>[Dimension Id, Selected page member]</remarks>
        [JsonIgnore]
        public IDictionary<long, IDimensionMetaData> ActivePageMemberByDimID
        {
            // The live dictionary wins. Only while it is null does the getter fall back to the
            // members rebuilt from the saved page data. Assigning null therefore brings the saved
            // selection back into view.
            get => _actPageMemberByDimID ?? _persistentActPageMemberByDimID;

            set
            {
                // DataChanged is raised on every assignment, even when the same dictionary is
                // assigned again.
                _actPageMemberByDimID = value;
                OnDataChanged();
            }
        }

        private IDictionary<long, IDimensionMetaData> _persistentActPageMemberByDimID;

        /// <summary>
        /// Gets the time the data was last refreshed
        /// </summary>
        public DateTime LastRefreshed { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Gets or sets the identifier that uniquely identifies this version of the model associated with this connection.
        /// </summary>
        [JsonProperty(PropertyName = "QUATAVIO")]
        public string QUATAVIOHash { get; set; } = "unknown";

        /// <summary>
        /// The view id associated with the last retrieve
        /// </summary>
        public abstract long ViewID { get; set; }

        /// <summary>
        /// Property to allow extending class to store it's own persisted row and column data
        /// </summary>
        [JsonProperty("QueryRowData")] public virtual IEnumerable<IGrouping<long, (long Dim, bool IsSel, int? DataType, long? SubType)>> PersistentRowData {get;set;}
        /// <summary>
        /// Property to allow extending class to store it's own persisted row and column data
        /// </summary>
        [JsonProperty("QueryColumnData")] public virtual IEnumerable<IGrouping<long, (long Dim, bool IsSel, int? DataType, long? SubType)>> PersistentColumnData {get;set;}

        /// <summary>
        /// Stores the retrieval parameters for the query.
        /// </summary>
        [JsonProperty("QueryPageData")]
        public IEnumerable<PageConnectionGroup> PersistentPageData
        {
                get => _persistentPageData;
                set
                {
                    // The saved active pages are rebuilt only when a different instance is
                    // assigned. Re-assigning the same enumerable leaves the existing dictionary as
                    // it is. Assigning null clears it, because the generator returns null for null
                    // input.
                    if (!ReferenceEquals(value, this._persistentPageData))
                    {
                        _persistentPageData = value;
                        // The live dictionary still takes precedence in the getter. This rebuilt
                        // copy is visible only while the live one is null.
                        _persistentActPageMemberByDimID = this.GeneratedPersistedActivePages(value);
                    }
                }
        }

        /// <summary>
        /// Overridable Method to be used to set the version (and possibly use a enum)
        /// </summary>
        protected virtual void SetVersion(string version) => this._version = version;

        #region Connection Legacy Update Fields

        /// <summary>
        /// Field to indicate whether this instance was started off from a legacy version
        /// </summary>
        /// <remarks>
        /// This is to darkly convert between the older Page data and the legacy
        /// Whether it was converted from a legacy Saved Workbook and has yet to had a save done on it
        /// Date from which it was converted (if it is the case)
        /// </remarks>
        public KeyValuePair<bool, KeyValuePair<DateTime?, bool>> ConvertedFromLegacy {get;set;}

        #endregion

        #region Connection History Fields

        /// <summary>
        /// Tracker to assist with any Saved Workbook updates in history to aggregate
        /// </summary>
        public List<ConnectionHistoryEntry> ConnectionHistory { get; set; }

        /// <summary>
        /// Static field initialisers run in textual order. This field must precede DefaultVersion,
        /// and DefaultVersion must precede DefaultVersionString, which calls ToString on it.
        /// Reordering them makes that call throw NullReferenceException during type initialisation.
        /// </summary>
        private static readonly Version _defaultVersion;

        /// <summary>
        /// Default version for the vast majority of assemblies with the current version
        /// </summary>
        /// <returns>Default version for initial serialization</returns>
        public static Version DefaultVersion = _defaultVersion ?? (_defaultVersion = Assembly.GetAssembly(typeof(DorriliaConnection)).GetName().Version);

        /// <summary>
        /// Default version that is not to change so it can serialize when the current is actually default
        /// </summary>
        public static string DefaultVersionString = DefaultVersion.ToString();

        /// <summary>
        /// Checks the connection against the saved version
        /// </summary>
        /// <param name="versionFrom">Version that the connection was before</param>
        public void CheckAndAddConnectionHistoryEntry(string versionFrom)
        {
            // The comparison is against the assembly's current version, not this instance's
            // Version. Null or empty input never adds an entry.
            if (!String.IsNullOrEmpty(versionFrom) && DorriliaConnectionHistory.IsConnectionChanged(versionFrom, DorriliaConnection.DefaultVersionString))
                this.AddConnectionHistoryEntry(versionFrom);
        }

        /// <summary>
        /// Method to add the connection history to the connection
        /// </summary>
        /// <param name="versionFrom">Version that the connection was before</param>
        private void AddConnectionHistoryEntry(string versionFrom)
        {
            // ConnectionHistory may be null when it was never set or was absent from the saved
            // JSON, so the list is created on first use.
            this.ConnectionHistory ??= new List<ConnectionHistoryEntry>();

            if (!String.IsNullOrEmpty(versionFrom))
            {
                // DateTime.Now records local time. DataChanged is raised afterwards so that
                // subscribers see the new entry.
                this.ConnectionHistory.Add(new ConnectionHistoryEntry(DateTime.Now, versionFrom, DorriliaConnection.DefaultVersionString));
                this.OnDataChanged();
            }
        }

        #endregion

        /// <summary>
        /// Gets/sets Whether the Saved Workbook can be saved or not since Saved Workbooks were first created with
        /// this being fale
        /// </summary>
        public virtual bool IsWritable { get; set; }

        /// <summary>
        /// Id of the group this connection is a part of.
        /// </summary>
        public virtual Guid? GroupId { get; set; }

        /// <summary>
        /// Whether if part of a multi-sheet model or not. If part of a group a unique Id will be associated
        /// </summary>
        public bool IsMultiSheet { get; set; }

        /// <summary>
        /// Whether if this collection should synchronize with other connections as part of a unique group ID
        /// </summary>
        public bool IsGroupSynchronized { get; set; }

        /// <summary>
        /// Number of row headers of the connection data sets
        /// </summary>
        [JsonIgnore]
        public abstract long RowHeadersCount { get; }

        /// <summary>
        /// Number of column headers of the connection data sets
        /// </summary>
        [JsonIgnore]
        public abstract long ColumnHeadersCount { get; }

        /// <summary>
        /// Minimum height needed for the description
        /// </summary>
        [JsonIgnore]
        public abstract int MinimumDescriptionHeight { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Get the selected page members
        /// </summary>
        /// <returns>Ids of all page members selected</returns>
        public IEnumerable<long> GetSelectedPageMembersIds() => this.ActivePageMemberByDimID?.Values.Where(x => x != null).Select(x => (long)x.ID);

        /// <summary>
        /// Initializes a <see cref="DorriliaConnection"/> from an existing connection.
        /// </summary>
        /// <returns>A <see cref="DorriliaConnection"/>.</returns>
        public abstract DorriliaConnection CreateCopy();

        /// <summary>
        /// Creates a blank clone but with the page options.
        /// </summary>
        /// <returns>A  blank <see cref="DorriliaConnection"/>.</returns>
        public abstract DorriliaConnection CreateClone();

        /// <summary>
        /// Field to get the row dimension headers metadata of the connection data sets
        /// </summary>
        public abstract IEnumerable<IEnumerable<IDimensionMetaData>> GetRowHeadersMetaData();

        /// <summary>
        /// Field to get the column dimension headers metadata of the connection data sets
        /// </summary>
        public abstract IEnumerable<IEnumerable<IDimensionMetaData>> GetColumnHeadersMetaData();

        /// <summary>
        /// Generate validation report of the filter information stored in the connection
        /// and against the current blocks of the view.
        /// </summary>
        /// <param name="pageDimsOnly">Whether to generate only the page dimension changes</param>
        public abstract List<ConnectionChange> GenerateChangeReport(bool pageDimsOnly = false);

        /// <summary>
        /// Method to check if the connection requires pivoting based on the dimension ordering of the
        /// connection the View Hierarchy. The pivot type is output to the connection change record if
        /// pivoting is required
        /// </summary>
        public abstract bool CheckIfPivotIsRequired(out List<ConnectionChange> changes);

        /// <summary>
        /// Clears any data on the instance, notifying <see cref="DataChanged"/> if callDataChanged is set.
        /// </summary>
        /// <param name="callDataChanged">if set to <c>true</c> [call <see cref="DataChanged"/>] any subscribers.</param>
        public abstract void ClearDimensionAndMemberData(bool callDataChanged);

        /// <summary>
        /// Updates this <see cref="DorriliaConnection"/> based on a retrieve.
        /// </summary>
        /// <param name="pageDimensions">The page <see cref="IDimensionMetaData">dimensions</see>.</param>
        /// <param name="rowDimensions">The row <see cref="IDimensionMetaData">dimensions</see>.</param>
        /// <param name="colDimensions">The column <see cref="IDimensionMetaData">dimensions</see>.</param>
        /// <param name="activePageMemberByDimID">The active page member by dimension ID.</param>
        /// <param name="callUpdateTrigger">if set to <c>true</c> call <see cref="DataChanged"/> to notify subscribers.</param>
        public abstract void UpdateData(Dictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> colDimensions,
                                        IDictionary<long, IDimensionMetaData> activePageMemberByDimID, bool callUpdateTrigger);

        /// <summary>
        /// Set the page dimension member if the dimesion exists in this sheet.
        /// </summary>
        /// <remarks>
        /// This method only handles the case when the retrieved meta data member has changed.
        /// In the case of member order change, it means that there is no change in the data.
        /// Only the order of the member meta data has changed. We handle such instance. Please
        /// refer <see cref="UpdateData"/>
        /// method.
        /// </remarks>
        /// <param name="dimensionId">Dimension ID.</param>
        /// <param name="member">Page dimension member.</param>
        public abstract void SetActivePageMember(long dimensionId, IDimensionMetaData member);

        /// <summary>
        /// Occurs when the data has changed.
        /// </summary>
        protected virtual void OnDataChanged()
        {
            DataChanged?.Invoke(this);
        }

        /// <summary>
        /// Occurs when indicating a refresh is needed.
        /// </summary>
        protected virtual void OnNeedsRefresh(bool needsRefresh)
        {
            // This raises the event without touching _needsRefresh, so NeedsRefresh keeps its
            // previous value.
            NeedsRefreshStateChanged?.Invoke(this, needsRefresh);
        }

        /// <summary>
        /// Generate a package readable version of the serialized persistent data (including page data)
        /// </summary>
        public virtual void SetPersistentData()
        {
            (PersistentPageData, PersistentRowData, PersistentColumnData) = this.GetPageRowColumnDataLists();
        }


        /// <summary>
        /// Field to get the list persistent data lists
        /// </summary>
        protected (IEnumerable<PageConnectionGroup> Pages, IEnumerable<IGrouping<long, (long Dim, bool IsSel, int? DataType, long? SubType)>> Rows, IEnumerable<IGrouping<long, (long Dim, bool IsSel, int? DataType, long? SubType)>> Columns) GetPageRowColumnDataLists()
        {
            // Fresh lists are built only when all three dimension sets are present. If any is
            // null, for example after loading but before a retrieve, the layout that was loaded is
            // returned unchanged. Saving then writes back what was read.
            if (this.PageDimensions != null && this.RowDimensions != null && this.ColumnDimensions != null)
            {
                // This may throw NoDimensionMemberSelectedException, and nothing here catches it.
                var pages = this.GetPageDataLists();

                // Each row dimension becomes one group keyed by its pivotable ID, with one (ID,
                // IsSelected, DataType, SubType) tuple per member. DataType and SubType are filled
                // only for LineItem members and are null for all others. A null member list
                // becomes an empty group, not a null one.
                var rows = this.RowDimensions.Select(dim => new Grouping<long, (long, bool, int?, long?)>(dim.Key.ID, dim.Value?.Select(x =>
                    (x.ID, x.IsSelected, (int?)(x as LineItem)?.Format.DataType, (x as LineItem)?.Format.GetSubType())).ToList() ?? new List<(long Dim, bool IsSel, int? DataType, long? SubType)>())).ToList();

                var columns = this.ColumnDimensions.Select(dim => new Grouping<long, (long, bool, int?, long?)>(dim.Key.ID, dim.Value?.Select(x =>
                    (x.ID, x.IsSelected, (int?)(x as LineItem)?.Format.DataType, (x as LineItem)?.Format.GetSubType())).ToList() ?? new List<(long Dim, bool IsSel, int? DataType, long? SubType)>())).ToList();

                return (pages, rows, columns);
            }

            // The saved values may themselves be null if nothing was ever loaded.
            return (this.PersistentPageData, this.PersistentRowData, this.PersistentColumnData);
        }

        /// <summary>
        /// Method to ensure that the page data lists are always generated and handled within one method so that
        /// the serialization and persistence layers are sychronized when required
        /// </summary>
        public IEnumerable<PageConnectionGroup> GetPageDataLists()
        {
            // Returns null, not an empty list, when there are no page dimensions. Callers must
            // handle null.
            if (this.PageDimensions != null)
            {
                // Capacity is only a hint. Dimensions that are skipped leave the list shorter than
                // PageDimensions.Count.
                List<PageConnectionGroup> pageData = new List<PageConnectionGroup>(this.PageDimensions.Count);
                foreach (KeyValuePair<IPivotable, IList<IDimensionMetaData>> pageDim in this.PageDimensions)
                {
                    // FirstOrDefault is used here. A page dimension ID with no entry in the active
                    // page dictionary yields a null member, which reaches the IsSelected fallback
                    // below.
                    var selected = this.ActivePageMemberByDimID?.FirstOrDefault(x => x.Key == pageDim.Key.ID).Value;

                    // A null value in the active dictionary falls back to the first member flagged
                    // IsSelected.
                    selected ??= pageDim.Value.FirstOrDefault(m => m.IsSelected);

                    // A dimension with members but no chosen member is an error. A dimension with
                    // no members is skipped, and no page group is written for it.
                    if (selected == null && pageDim.Value.Any())
                    {
                        throw new NoDimensionMemberSelectedException(pageDim.Key);
                    }


                    if (selected != null)
                    {
                        // Label is preferred over Name. On reload, DummyMetaData receives this
                        // single string as both Name and Label.
                        pageData.Add(new PageConnectionGroup(pageDim.Key.ID, pageDim.Key.Name, selected.ID, selected.Label ?? selected.Name,
                                                             pageDim.Value == null ? null : pageDim.Value.Select(m => (m.ID, m.IsSelected, (int?)(m as LineItem)?.Format.DataType, (m as LineItem)?.Format.GetSubType())).ToList()));
                    }
                }
                return pageData;
            }
            return null;
        }

        /// <summary>
        /// This is a minimal member rebuilt from saved page data so that ActivePageMemberByDimID
        /// has values before any retrieve. Only ID, Name, Label and IsSelected carry data, and
        /// every type property is null. ParentID, Depth and CompareTo throw, so these objects
        /// cannot be used for hierarchy or ordering.
        /// </summary>
        private class DummyMetaData : IDimensionMetaData
        {
            public DummyMetaData(PageConnectionGroup pageConnectionGroup)
            {
                this.ID = pageConnectionGroup.SelectedMemberId;
                this.Name = pageConnectionGroup.SelectedMemberName;
                // The saved group holds only one name, so Label mirrors it.
                this.Label = this.Name;
                // The rebuilt member was the chosen one when saved, so it is always marked
                // selected.
                this.IsSelected = true;
            }

            public long ID { get; set; }
            public DataType? DataType => null;
            public NumberType? NumberType => null;
            public TextType? TextType => null;
            public TimespanType? TimespanType => null;
            public long? DimensionAid => null;
            public string Name {get;set;}
            public string Label {get;set;}
            public bool IsSelected {get;set;}

            public long? ParentID {get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public int Depth {get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            public int CompareTo(IDimensionDataType other)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Equality is by ID alone. A rebuilt member therefore equals a retrieved member with
            /// the same ID.
            /// </summary>
            public bool Equals(IDimensionDataType other)
            {
                return ID.Equals(other.ID);
            }
        }

        private IDictionary<long, IDimensionMetaData> GeneratedPersistedActivePages(IEnumerable<PageConnectionGroup> persistentPages)
        {
            // ToDictionary throws ArgumentException if two saved page groups share a Key. Null
            // input yields null, so ActivePageMemberByDimID can be null when neither source is
            // set.
            return persistentPages?.ToDictionary(x => x.Key, x => (IDimensionMetaData)new DummyMetaData(x));
        }
        #endregion

        #region Private Fields

        private bool _needsRefresh;
        /// <summary>
        /// A connection whose JSON carries no Version keeps the current assembly version.
        /// </summary>
        private string _version = DorriliaConnection.DefaultVersionString;
        private IEnumerable<PageConnectionGroup> _persistentPageData;

        #endregion
    }
}
