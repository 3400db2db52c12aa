using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.CoreLib;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Persistence;
using Dorrilia.Plugins.Business.Exceptions;
using Dorrilia.Plugins.Business.Repository;
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Plugins.Business
{
    /// <summary>
    ///     Contains dealing with opening an existing connection with persistent data.
    /// </summary>
    public static partial class ConnectionHelper
    {
        /// <summary>
        ///     It will try synchronise pivotables persisted with available models. We have to take into account the
        ///     possibility that the model has been modified on the Dorrilia server since it was last opened into the plugin.
        /// </summary>
        /// <param name="connection">The connection that will be synchronised.</param>
        /// <param name="pivotables">
        ///     List of available pivotables on the model. It passed as a parameter so the method can
        ///     remove it, if used to update the connection.
        /// </param>
        /// <param name="metaData">All meta data structures for the dimensions in the model.</param>
        /// <param name="shouldSelectNewRowColumnMembers">Pass value of true to alter meta data to select new row or column members.</param>
        /// <param name="shouldSelectNewPageMembers">Pass value of true to alter meta data to select new page members.</param>
        /// <param name="cancellationToken">The cancellationToken option.</param>
        public static async Task SynchroniseConnectionWithDorrilia(QueryConnection connection,
            IList<IPivotable> pivotables,
            IDictionary<IPivotable, IList<IDimensionMetaData>> metaData,
            bool shouldSelectNewRowColumnMembers,
            bool shouldSelectNewPageMembers,
            CancellationToken cancellationToken)
        {
            if (connection == null)
            {
                throw new System.ArgumentNullException(nameof(connection));
            }

            if (pivotables == null)
            {
                throw new System.ArgumentNullException(nameof(pivotables));
            }

            if (metaData == null)
            {
                throw new System.ArgumentNullException(nameof(metaData));
            }


            // Get a grouped dictionary of metadata keyed by the IDimensionPivotable.

            var data = new Dictionary<IPivotable, IList<IDimensionMetaData>>();
            // Active page member per dimension ID. It is filled only for dimensions that end up on
            // pages, including unused pivotables added later.
            var activePageMemberByDimId = new Dictionary<long, IDimensionMetaData>();

            // Go through all the page data we persisted... preserving selected member states

            foreach (var persistPageData in connection.PersistentPageData)
            {
                // A persisted dimension that no longer exists in the model is skipped. Its
                // selection state is dropped and it is left out of the data sent to UpdateData.
                var datum = metaData.FirstOrDefault(x => x.Key.ID == persistPageData.Key);

                if (datum.Key == null)
                {
                    continue;
                }

                long? activePageMemberID;

                // check for the key in the active page member dictionary first.

                if (connection.ActivePageMemberByDimID != null &&
                    connection.ActivePageMemberByDimID
                        .ContainsKey(persistPageData.Key))
                {
                    // get the id of the active member stored for this dimension, if any
                    activePageMemberID =
                        connection.ActivePageMemberByDimID[persistPageData.Key]?.ID;
                }
                else
                {
                    // fall back to the persisted selected member id
                    activePageMemberID = persistPageData.SelectedMemberId;
                }

                // The second call to ContainsKey is needed because a null activePageMemberID can
                // come from either branch above. The ref overload runs only when a stored active
                // member exists and has a non-null ID.
                if (connection.ActivePageMemberByDimID != null
                    && activePageMemberID != null
                    && connection.ActivePageMemberByDimID
                        .ContainsKey(persistPageData.Key))
                {
                    // the active member dictionary contains the persisted key.

                    // get meta data member value by its key
                    var activePageMemberDim = connection.ActivePageMemberByDimID[persistPageData.Key];

                    // Select the correct items and update the active member, which may afterwards
                    //  refer to a different metadata object than the one in the metadata member list
                    //  being passed in as the parameter.
                    SetDimenensionMemberIsSelectedStates(datum.Value,
                        persistPageData,
                        shouldSelectNewPageMembers || connection.Version == "3.0",
                        ref activePageMemberDim);

                    // assign new value to the key for key value pair.
                    connection.ActivePageMemberByDimID[persistPageData.Key] = activePageMemberDim;
                }
                else
                {
                    // only select the correct items, without an active member to update.
                    SetDimenensionMemberIsSelectedStates(datum.Value,
                        persistPageData,
                        shouldSelectNewPageMembers || connection.Version == "3.0");
                }

                // use the selected active member, otherwise the first selected member
                var dimensionSelectedMember = datum.Value.FirstOrDefault(
                                                  x => x.ID == activePageMemberID && x.IsSelected)
                                              ?? datum.Value.FirstOrDefault(x => x.IsSelected);

                // Add throws if a dimension ID repeats in PersistentPageData, and again later if
                // an unused pivotable has the same ID. The stored value is null when no member of
                // the dimension is selected.
                activePageMemberByDimId.Add(persistPageData.Key, dimensionSelectedMember);

                // Add the kvp of the pivotable and meta data list.
                data.Add(datum.Key, SortMemberOrder(datum.Value));
                // Each dimension is removed as it is placed, so whatever is left in the caller's
                // list after the page, row and column passes gets the default page treatment
                // below. The caller's list is changed by this.
                pivotables.Remove(datum.Key);
            }

            // Cancelling between phases returns without calling UpdateData, so the connection
            // keeps its old layout. The metadata selection states and the caller's pivotables list
            // may already have been changed.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            var rowData = new Dictionary<IPivotable, IList<IDimensionMetaData>>();

            foreach (var persistRowData in connection.PersistentRowData)
            {
                var datum = metaData.FirstOrDefault(x => x.Key.ID == persistRowData.Key);

                if (datum.Key == null)
                {
                    continue;
                }

                // Rows and columns only pick up new members when shouldSelectNewRowColumnMembers
                // is set. The "3.0" version override applies to pages only.
                SetDimenensionMemberIsSelectedStates(datum.Value,
                    persistRowData,
                    shouldSelectNewRowColumnMembers);

                rowData.Add(datum.Key, SortMemberOrder(datum.Value));
                pivotables.Remove(datum.Key);
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            var columnData = new Dictionary<IPivotable, IList<IDimensionMetaData>>();

            foreach (var persistColData in connection.PersistentColumnData)
            {
                var datum = metaData.FirstOrDefault(x => x.Key.ID == persistColData.Key);

                if (datum.Key == null)
                {
                    continue;
                }

                SetDimenensionMemberIsSelectedStates(datum.Value,
                    persistColData,
                    shouldSelectNewRowColumnMembers);

                columnData.Add(datum.Key, SortMemberOrder(datum.Value));
                pivotables.Remove(datum.Key);
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // pick a selected member for each pivotable on the model that is left unused.
            // These will need to be added with selected members.
            foreach (var pivotable in pivotables)
            {
                var selectedMember = metaData[pivotable].FirstOrDefault(x => x.IsSelected);

                // Unused pivotables go onto the page axis, and their first selected member, or
                // null if none is selected, becomes the active member. The indexer throws
                // KeyNotFoundException if a pivotable is missing from metaData.
                data.Add(pivotable, SortMemberOrder(metaData[pivotable]));
                activePageMemberByDimId.Add(pivotable.ID, selectedMember);
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            if (!connection.IsMultiSheet)
            {
                connection.UpdateData(data, rowData, columnData,
                    activePageMemberByDimId, true);
            }
            else
            {
                // In multi-sheet mode the active page members collected above are discarded and
                // the connection's own dictionary is passed through. Only the selection states set
                // on the metadata carry over.
                connection.UpdateData(data, rowData, columnData,
                    connection.ActivePageMemberByDimID, true);
            }
        }

        /// <summary>
        ///     This method checks the view for pages and returns. Of those pages, the default member is generated
        /// that allows the connection to be opened despite hiddenPage on view to avoid bugs caused by attempting to update the 
        /// connection with persisted data for pages the plugin does not display.
        /// </summary>
        /// <param name="connection">The connection asking for the default page members for hidden dimensions.</param>
        /// <param name="viewRepository">The boundview repository containing the view definition for the view in use by the connection</param>
        /// <param name="pivotables">List of available pivotables on the model. It passed as a parameter so the method can
        ///     remove it, if used to update the connection.</param>
        /// <param name="metaData">All meta data structures for the dimensions in the model.</param>
        /// <param name="cancellationToken">The cancellationToken option.</param>
        public static async Task SynchroniseConnectionWithDorrilia(ViewConnection connection,
            BoundViewRepository viewRepository,
            IList<IPivotable> pivotables,
            IDictionary<IPivotable, IList<IDimensionMetaData>> metaData,
            CancellationToken cancellationToken)
        {
            if (connection == null)
            {
                throw new System.ArgumentNullException(nameof(connection));
            }

            if (pivotables == null)
            {
                throw new System.ArgumentNullException(nameof(pivotables));
            }

            if (metaData == null)
            {
                throw new System.ArgumentNullException(nameof(metaData));
            }

            ViewDefinition viewDefinition;
            try
            {
                viewDefinition = await viewRepository.Read(cancellationToken);
            }
            catch (System.Exception e) when (e is System.UnauthorizedAccessException || e is System.TimeoutException)
            {
                // Unauthorized and timeout failures from reading the view both surface as
                // NoAccessException. Other exceptions propagate unchanged.
                throw new NoAccessException(EntityType.View);
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            connection.ViewDefinition = viewDefinition;

            var rowData = new Dictionary<IPivotable, IList<IDimensionMetaData>>();
            var colData = new Dictionary<IPivotable, IList<IDimensionMetaData>>();
            var pageData = new Dictionary<IPivotable, IList<IDimensionMetaData>>();

            // The out parameters replace the dictionaries created above. Only the view decides
            // which axis each dimension sits on, and the pivotables list is never consulted.
            PivotAccordingToView(viewDefinition, metaData, out pageData, out rowData, out colData);

            var pageSelectedMembers =
                ReadDefaultPageMembersFromView(viewDefinition, pageData);

            var activeMembers
                = new Dictionary<long, IDimensionMetaData>(pageData.Count);

            foreach (var dimensionId in pageData.Select(pd => pd.Key.ID))
            {
                var page = metaData.Keys.FirstOrDefault(k => k.ID == dimensionId);

                if (page != null)
                {
                    var list = metaData[page];

                    IDimensionMetaData activePageMember = null;

                    // The stored active member is matched by ID against the current metadata, so a
                    // member removed from the model gives null and falls through to the persisted
                    // data.
                    if (connection.ActivePageMemberByDimID?.ContainsKey(dimensionId) ?? false)
                    {
                        var activePageMemberId =
                            connection.ActivePageMemberByDimID[dimensionId];
 
                        // the member is assigned according to the matching of the id value
                        // on the metadata and on the ActivePageMemberByDimID dictionary
                        activePageMember = list.FirstOrDefault(m => m.ID == activePageMemberId?.ID);
                    }

                    // getting the persisted page data for this dimension
                    var persistedPageMember =
                        connection.PersistentPageData.FirstOrDefault(p => p.Key == dimensionId);

                    // if no active member was found, use the persisted page data.
                    if (activePageMember == null &&
                        persistedPageMember != null)
                    {
                        // Passing true lets new members be selected, matching how version "3.0"
                        // query connections are handled. This only runs when no stored active
                        // member matched.
                        SetDimenensionMemberIsSelectedStates(list, persistedPageMember, true);

                        if (persistedPageMember != null)
                        {
                            // take the member matching the persisted selected member id.
                            activePageMember = list.FirstOrDefault(m => m.ID == persistedPageMember.SelectedMemberId);
                        }
                    }

                    // Last fallback is the view's default page member. It may still be null if the
                    // view supplies none for this dimension.
                    if (activePageMember == null)
                        activePageMember = pageSelectedMembers
                            .FirstOrDefault(x => x.Key.ID == dimensionId)
                            .Value;

                    activeMembers.Add(dimensionId, activePageMember);
                }
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // Always update the connection to the default version
            connection.Version = DorriliaConnection.DefaultVersionString;

            connection.UpdateData(pageData, rowData, colData, activeMembers, true);
        }


        /// <summary>
        ///     Validates metaData isn't invalidated by repeated member IDs.
        /// </summary>
        private static void CheckMetaData(Dictionary<IPivotable, IList<IDimensionMetaData>> metaData)
        {
            foreach (var kvp in metaData)
            {
                // A null member list is skipped rather than treated as an error. The exception
                // lists every repeated ID joined by ", ", for example "4, 9".
                var dupData = kvp.Value?.GroupBy(x => x.ID)
                    .Where(g => g.Count() > 1);

                if (dupData != null && dupData.Any())
                {
                    throw new DuplicateMemberIDException(kvp.Key, string.Join(", ", dupData.Select(x => x.Key.ToString())));
                }
            }
        }

        /// <summary>
        ///     Takes a list of Dimension metadatum presumably in a hierarchy and returns a flattened collection in the correct
        ///     depth.
        /// </summary>
        internal static List<IDimensionMetaData> SortMemberOrder(IList<IDimensionMetaData> members)
        {
            // Null or empty input gives a new empty list, never null, so callers can add the
            // result directly.
            if (members == null || !members.Any())
            {
                return new List<IDimensionMetaData>();
            }

            // Works on a copy, so the caller's list keeps its order and contents.
            var tmpMembers = new List<IDimensionMetaData>(members);

            // Members whose parent is "ROOT", or which are flagged IsChildIndependent, start their
            // own subtree in the output. They are flattened in their original list order.
            var rootMembers = tmpMembers.Where(x => x.ParentID == null).ToList();

            tmpMembers.RemoveAll(x => x.ParentID == null);

            var flatList = new List<IDimensionMetaData>();

            rootMembers.ForEach(x => FlattenHierarchialChildren(x, tmpMembers, flatList));

            // Members whose parent was never reached, orphans, are placed by increasing Depth. For
            // example, leftovers at depths 3, 2 and 3 are handled with the depth-2 member first,
            // then both depth-3 members as new roots. Each pass removes at least one member, so
            // the loop ends.
            while (tmpMembers.Any())
            {
                var depth = tmpMembers.Min(x => x.Depth);

                var sortedMembers = tmpMembers
                    .Where(x => x.Depth == depth)
                    .ToList();

                tmpMembers.RemoveAll(x => x.Depth == depth);
                // FlattenHierarchialChildren takes tmpMembers, so children it consumes are
                // presumably removed there. Otherwise they would be emitted again as orphans by a
                // later pass.
                sortedMembers.ForEach(x => FlattenHierarchialChildren(x, tmpMembers, flatList));
            }

            return flatList;
        }
    }
}
