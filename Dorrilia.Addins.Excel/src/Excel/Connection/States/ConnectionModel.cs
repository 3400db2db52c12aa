/*
 * Holds one connection's state: workspace, model and module ids, the row, column and page
 * dimensions, the members picked per dimension, display state, starting cell and sheets. Each
 * dimension or member collection has an id projection beside it. Newtonsoft's JsonIgnore leaves
 * the object collections out of JSON, so only the id forms and plain fields are written. The full
 * constructor and Copy compute those projections. The (previous, changes) constructor builds a
 * successor state, reusing the previous projection when a collection is unchanged. Equals compares
 * the object collections rather than the id projections.
 */
using System;
using System.Linq;
using Quatavio.Service.Client.BModel;
using System.Collections.Generic;
using Newtonsoft.Json;
using Dorrilia.Addins.Excel.Import.Utils;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Dorrilia.Addins.Excel.Utils;
using Dorrilia.Addins.Excel.States;

namespace Dorrilia.Addins.Excel.Connection.States
{
    /// <summary>
    /// Several setters are public, so the id projections match their object collections only when
    /// they are set through the constructors or Copy.
    /// </summary>
    public class ConnectionModel
    {
        /// <summary>
        /// Id is set only by the constructors and CopyWithId; Copy leaves it untouched.
        /// </summary>
        public string Id { get; private set; }

        public string Name { get; private set; }

        public Guid WorkspaceId { get; private set; }

        public Guid ModelId { get; private set; }

        public long ModuleId { get; private set; }

        /// <summary>
        /// This is the persisted id form of RowDimensions, built from it in the full constructor
        /// and in Copy.
        /// </summary>
        public List<long> RowDimensionIds { get; private set; }

        public List<long> ColumnDimensionIds { get; private set; }

        public List<long> PageDimensionIds { get; private set; }

        /// <summary>
        /// This is the persisted projection of SelectedMembersByDimensionId. Assigning either one
        /// directly does not update the other.
        /// </summary>
        public IDictionary<long, List<long>> SelectedMemberIdsByDimensionId { get; set; }

        /// <summary>
        /// Each page dimension maps to exactly one member id, whereas rows and columns map to a
        /// list.
        /// </summary>
        public IDictionary<long, long> SelectedPagesMemberIdsByDimensionId { get; set; }

        public DisplayState DisplayState { get; set; }

        public List<string> StartingCell { get; set; }

        public string ServerUrl { get; set; }

        /// <summary>
        /// JsonIgnore keeps this out of JSON, so a model read back through the parameterless
        /// constructor has null here until something assigns it.
        /// </summary>
        [JsonIgnore]
        public List<Dimension> RowDimensions { get; set; }

        [JsonIgnore]
        public List<Dimension> ColumnDimensions { get; set; }

        [JsonIgnore]
        public List<Dimension> PageDimensions { get; set; }


        /// <summary>
        /// JsonIgnore excludes the property from serialization; the Required setting beside it does
        /// not bring it back.
        /// </summary>
        [JsonIgnore]
        [JsonProperty(Required = Required.Default)]
        public IDictionary<long, List<DimensionMember>> MembersByDimensionId { get; set; }

        [JsonIgnore]
        [JsonProperty(Required = Required.Default)]
        public IDictionary<long, List<DimensionMember>> SelectedMembersByDimensionId { get; set; }

        [JsonIgnore]
        [JsonProperty(Required = Required.Default)]
        public IDictionary<long, DimensionMember> SelectedPagesMemberByDimensionId { get; set; }

        [JsonIgnore]
        public bool NeedsSynchronize { get; set; }

        /// <summary>
        /// This is get-only, so it can be set only by the constructors; Copy cannot change it.
        /// </summary>
        [JsonIgnore]
        public List<RangeProperty> Conflicts { get; }

        /// <summary>
        /// In the (previous, changes) constructor this is filled from the change key "Stales", not
        /// from the property name.
        /// </summary>
        [JsonIgnore]
        public List<object> Stale { get; }

        public List<string> Sheets { get; set; }

        [JsonIgnore]
        public List<MemberHashedValuesEnumerable> NewRowLabels { get; set; }

        [JsonIgnore]
        public List<MemberHashedValuesEnumerable> NewColumnLabels { get; set; }
        [JsonIgnore]
        public List<MemberHashedValuesEnumerable> DeletedRowLabels { get; set; }

        [JsonIgnore]
        public List<MemberHashedValuesEnumerable> DeletedColumnLabels { get; set; }

        public ConnectionModel() { }

        /// <summary>
        /// Despite the null defaults, the three dimension lists and both selected-member
        /// dictionaries must be non-null, because Select and ToDictionary are called on them
        /// directly. Missing ids fall back to Guid.Empty or 0.
        /// </summary>
        public ConnectionModel(string id = null, string name = null, Guid? workspaceId = null, Guid? modelId = null, long? moduleId = null, List<Dimension> rowDimensions = null, List<Dimension> columnDimensions = null, List<Dimension> pageDimensions = null, IDictionary<long, List<DimensionMember>> membersByDimensionId = null, IDictionary<long, List<DimensionMember>> selectedMembersByDimensionId = null, IDictionary<long, DimensionMember> selectedPagesMemberByDimensionId = null, bool needsSynchronize = false, DisplayState displayState = null, List<string> startingCell = null, List<RangeProperty> conflicts = null, List<object> stale = null, List<string> sheets = null, List<MemberHashedValuesEnumerable> newRowLabels = null, List<MemberHashedValuesEnumerable> newColumnLabels = null, List<MemberHashedValuesEnumerable> deletedRowLabels = null, List<MemberHashedValuesEnumerable> deletedColumnLabels = null, string serverUrl = null)
        {
            Id = id;
            Name = name;
            WorkspaceId = workspaceId ?? Guid.Empty;
            ModelId = modelId ?? Guid.Empty;
            ModuleId = moduleId ?? 0;
            RowDimensions = rowDimensions;
            RowDimensionIds = rowDimensions.Select(x => x.Id).ToList();
            ColumnDimensions = columnDimensions;
            ColumnDimensionIds = columnDimensions.Select(x => x.Id).ToList();
            PageDimensions = pageDimensions;
            PageDimensionIds = pageDimensions.Select(x => x.Id).ToList();
            MembersByDimensionId = membersByDimensionId;
            SelectedMembersByDimensionId = selectedMembersByDimensionId;
            // For example, {5: [member 11, member 12]} becomes {5: [11, 12]}.
            SelectedMemberIdsByDimensionId = selectedMembersByDimensionId
                                             .ToDictionary(g => g.Key, g => g.Value.Select(x => x.Id).ToList());
            SelectedPagesMemberByDimensionId = selectedPagesMemberByDimensionId;
            // For example, {7: member 30} becomes {7: 30}.
            SelectedPagesMemberIdsByDimensionId = selectedPagesMemberByDimensionId
                                                  .ToDictionary(g => g.Key, g => g.Value.Id);
            NeedsSynchronize = needsSynchronize;
            // A null displayState is replaced, so this constructor never leaves DisplayState null.
            DisplayState = displayState ?? new DisplayState();
            StartingCell = startingCell;
            Conflicts = conflicts;
            Stale = stale;
            Sheets = sheets;
            NewRowLabels = newRowLabels;
            NewColumnLabels = newColumnLabels;
            DeletedRowLabels = deletedRowLabels;
            DeletedColumnLabels = deletedColumnLabels;
            ServerUrl = serverUrl;
        }

        /// <summary>
        /// A copy of previous with the members named in changes replaced (Stales sets Stale); a null previous gives an empty model.
        /// </summary>
        public ConnectionModel(ConnectionModel previous, object changes)
        {
            // The early return happens before anything is set, so even DisplayState stays null
            // here, unlike after the full constructor.
            if (previous == null) return;
            // The identity fields, sheets, label lists and dimension lists are shared by reference
            // with previous and cannot be replaced through changes.
            Id = previous.Id; Name = previous.Name; WorkspaceId = previous.WorkspaceId; ModelId = previous.ModelId; ModuleId = previous.ModuleId;
            ServerUrl = previous.ServerUrl; Sheets = previous.Sheets; NewRowLabels = previous.NewRowLabels; NewColumnLabels = previous.NewColumnLabels;
            DeletedRowLabels = previous.DeletedRowLabels; DeletedColumnLabels = previous.DeletedColumnLabels;
            RowDimensions = previous.RowDimensions; ColumnDimensions = previous.ColumnDimensions; PageDimensions = previous.PageDimensions;
            RowDimensionIds = previous.RowDimensionIds; ColumnDimensionIds = previous.ColumnDimensionIds; PageDimensionIds = previous.PageDimensionIds;
            MembersByDimensionId = StateChanges.Pick(changes, nameof(MembersByDimensionId), previous.MembersByDimensionId);
            SelectedMembersByDimensionId = StateChanges.Pick(changes, nameof(SelectedMembersByDimensionId), previous.SelectedMembersByDimensionId);
            // The id projection is rebuilt only when the picked dictionary is a different
            // reference from previous. If it is replaced with null, the ids become null through
            // the ?. operator.
            SelectedMemberIdsByDimensionId = SelectedMembersByDimensionId == previous.SelectedMembersByDimensionId ? previous.SelectedMemberIdsByDimensionId
                : SelectedMembersByDimensionId?.ToDictionary(g => g.Key, g => g.Value.Select(x => x.Id).ToList());
            SelectedPagesMemberByDimensionId = StateChanges.Pick(changes, nameof(SelectedPagesMemberByDimensionId), previous.SelectedPagesMemberByDimensionId);
            SelectedPagesMemberIdsByDimensionId = SelectedPagesMemberByDimensionId == previous.SelectedPagesMemberByDimensionId ? previous.SelectedPagesMemberIdsByDimensionId
                : SelectedPagesMemberByDimensionId?.ToDictionary(g => g.Key, g => g.Value.Id);
            // Only these scalar and display fields, plus Conflicts and Stale below, can come from
            // changes.
            NeedsSynchronize = StateChanges.Pick(changes, nameof(NeedsSynchronize), previous.NeedsSynchronize);
            DisplayState = StateChanges.Pick(changes, nameof(DisplayState), previous.DisplayState);
            StartingCell = StateChanges.Pick(changes, nameof(StartingCell), previous.StartingCell);
            Conflicts = StateChanges.Pick(changes, nameof(Conflicts), previous.Conflicts);
            // A changes object must use the key "Stales" to replace Stale; a key named "Stale" is
            // not picked up.
            Stale = StateChanges.Pick(changes, "Stales", previous.Stale);
        }

        /// <summary>
        /// Copy clears Sheets, and this line restores them from the source. StartingCell is copied
        /// only when the flag is true; null or false keeps this instance's own value.
        /// </summary>
        public void CopyWithId(ConnectionModel connection, bool? copyStartingCell = null)
        {
            Copy(connection);
            Id = connection.Id;
            Sheets = connection.Sheets;
            if (copyStartingCell.HasValue && copyStartingCell.Value)
            {
                StartingCell = connection.StartingCell;
            }
        }

        /// <summary>
        /// Copies the model definition but not Id, StartingCell, NeedsSynchronize, Conflicts, Stale
        /// or the label lists. Each dimension list becomes a new list holding the same Dimension
        /// objects, and all three lists on connection must be non-null.
        /// </summary>
        public void Copy(ConnectionModel connection)
        {
            Name = connection.Name;
            WorkspaceId = connection.WorkspaceId;
            ModelId = connection.ModelId;
            ModuleId = connection.ModuleId;
            RowDimensions = connection.RowDimensions.Select(x => x).ToList();
            RowDimensionIds = RowDimensions.Select(x => x.Id).ToList();
            ColumnDimensions = connection.ColumnDimensions.Select(x => x).ToList();
            ColumnDimensionIds = ColumnDimensions.Select(x => x.Id).ToList();
            // PageDimensionIds is not derived here. It is taken from the source's id list further
            // down, and it keeps its old value when that list is null.
            PageDimensions = connection.PageDimensions.Select(x => x).ToList();
            Sheets = new List<string>();
            ServerUrl = connection.ServerUrl;

            // Each null dictionary on the source leaves this instance's current value in place
            // rather than clearing it.
            if (!Equals(null, connection.MembersByDimensionId))
            {
                // The dictionary is new, but it shares the source's member lists. The
                // selected-member copy below creates fresh lists instead.
                MembersByDimensionId = connection.MembersByDimensionId
                                       .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            }
            if (!Equals(null, connection.SelectedMembersByDimensionId))
            {
                SelectedMembersByDimensionId = connection.SelectedMembersByDimensionId
                                               .ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Select(x => x).ToList());
                SelectedMemberIdsByDimensionId = SelectedMembersByDimensionId
                                                 .ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Select(x => x.Id).ToList());
            }
            if (!Equals(null, connection.SelectedPagesMemberByDimensionId))
            {
                SelectedPagesMemberByDimensionId = connection.SelectedPagesMemberByDimensionId
                                                   .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                SelectedPagesMemberIdsByDimensionId = SelectedPagesMemberByDimensionId
                                                      .ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Id);
            }
            if (!Equals(null, connection.PageDimensionIds))
            {
                PageDimensionIds = connection.PageDimensionIds.Select(p => p).ToList();
            }
            // This must run after the page selection is copied, because it serializes the freshly
            // derived page ids. If the source had no page selection, this instance's existing ids
            // are used, and they may be null.
            if (connection.DisplayState != null)
            {
                DisplayState = new DisplayState(connection.DisplayState.Sheets, connection.DisplayState.Ranges,
                    SerializerHelper.SerializeSelectedPagesMemberByDimensionId(SelectedPagesMemberIdsByDimensionId), true, false);
            }
        }

        /// <summary>
        /// Any object that is not a ConnectionModel becomes null in the cast and compares as
        /// unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as ConnectionModel);
        }

        public bool Equals(ConnectionModel other)
        {
            if (other == null)
            {
                return false;
            }

            // Id, the id projections, NeedsSynchronize, Conflicts, Stale and the label lists take
            // no part in the comparison. Two null lists compare equal, a null list and a non-null
            // list compare unequal, and SequenceEqual is order-sensitive, so [a, b] and [b, a]
            // differ.
            return
                ((Name == other.Name || (Name != null && Name.Equals(other.Name))) &&
                 (WorkspaceId == other.WorkspaceId || Equals(WorkspaceId, other.WorkspaceId)) &&
                 (ModelId == other.ModelId || Equals(ModelId, other.ModelId)) &&
                 (ModuleId == other.ModuleId || Equals(ModuleId, other.ModuleId)) &&
                 (PageDimensions == other.PageDimensions
                  || (PageDimensions != null && other.PageDimensions != null
                                             && PageDimensions.SequenceEqual(other.PageDimensions))) &&
                 (RowDimensions == other.RowDimensions ||
                  (RowDimensions != null && other.RowDimensions != null && RowDimensions.SequenceEqual(other.RowDimensions))) &&
                 (ColumnDimensions == other.ColumnDimensions || (ColumnDimensions != null &&
                                                                 other.ColumnDimensions != null
                                                                 && ColumnDimensions.SequenceEqual(other
                                                                                                   .ColumnDimensions))) &&
                 DictionaryListComparer<long, DimensionMember>.SequenceEquals(MembersByDimensionId,
                                                                              other.MembersByDimensionId) &&
                 DictionaryListComparer<long, DimensionMember>.SequenceEquals(SelectedMembersByDimensionId,
                                                                              other.SelectedMembersByDimensionId) &&
                 DictionaryComparer<long, DimensionMember>.Equals(SelectedPagesMemberByDimensionId,
                                                                  other.SelectedPagesMemberByDimensionId) &&
                 (DisplayState == other.DisplayState || (DisplayState != null && DisplayState.Equals(other.DisplayState))) &&
                 (StartingCell == other.StartingCell || (StartingCell != null && other.StartingCell != null && StartingCell.SequenceEqual(other.StartingCell))) &&
                 (Sheets == other.Sheets || (Sheets != null && other.Sheets != null && Sheets.SequenceEqual(other.Sheets))) &&
                 (ServerUrl == other.ServerUrl));
        }

        /// <summary>
        /// Returns the default object hash, which does not use the fields that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        private bool IsLineItemInDimensions(string LineItemDimensionName, List<Dimension> dimensions)
        {
            // Matching is by exact, case-sensitive dimension name, not by id, and every dimension
            // in the list needs a non-null Name.
            return dimensions.FindIndex(x => x.Name.Equals(LineItemDimensionName)) >= 0;
        }

        /// <summary>
        /// This needs RowDimensions to be set, which is not the case on a model freshly
        /// deserialized from JSON.
        /// </summary>
        public bool IsLineItemInRows(string LineItemDimensionName)
        {
            return IsLineItemInDimensions(LineItemDimensionName, RowDimensions);
        }

        public bool IsLineItemInColumns(string LineItemDimensionName)
        {
            return IsLineItemInDimensions(LineItemDimensionName, ColumnDimensions);
        }

        public bool IsLineItemInPages(string LineItemDimensionName)
        {
            return IsLineItemInDimensions(LineItemDimensionName, PageDimensions);
        }


        /// <summary>
        /// Ids are concatenated in the order rows, columns, pages, and duplicates are kept. For
        /// example, rows [1, 2], columns [3] and pages [] give [1, 2, 3]. All three id lists must
        /// be non-null.
        /// </summary>
        public List<long> GetAllDimensionIds()
        {
            var result = new List<long>();
            result.AddRange(RowDimensionIds);
            result.AddRange(ColumnDimensionIds);
            result.AddRange(PageDimensionIds);
            return result;
        }
    }
}
