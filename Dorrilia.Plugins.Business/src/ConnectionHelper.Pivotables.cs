/*
 * Builds the dimension-and-member data for a connection and splits it into page, row and column
 * groups, keyed by IPivotable with each dimension's member list. Dimensions are loaded from
 * repositories for either a module or a view, then split by a view definition's axes or by
 * dimension type. A default member is chosen for each page dimension, taken from the view
 * definition or from the connection's persisted page data. The persisted path rebuilds all three
 * groups and the default page members from stored data and passes them to connection.UpdateData.
 * For a ViewConnection, the persisted view definition is first copied onto ViewDefinition.
 */
using Dorrilia.CoreLib;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Persistence;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Spreadsheet;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Range;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;
using Module = Dorrilia.Plugins.Data.Models.Module;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrilia.Plugins.Business
{
    public static partial class ConnectionHelper
    {
        /// <summary>
        /// Places each dimension on the axis where the view definition lists its ID, keeping that
        /// axis's order of IDs as the insertion order.
        /// </summary>
        public static void PivotAccordingToView(ViewDefinition viewDefinition, IDictionary<IPivotable, IList<IDimensionMetaData>> dimensionsAndMembers,
            out Dictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions, out Dictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions,
            out Dictionary<IPivotable, IList<IDimensionMetaData>> columnDimensions)
        {
            if (viewDefinition == null)
            {
                throw new ArgumentNullException(nameof(viewDefinition));
            }

            if (dimensionsAndMembers == null)
            {
                throw new ArgumentNullException(nameof(dimensionsAndMembers));
            }

            // Indexes the input by dimension ID so each axis can look up its entries. Two keys
            // with the same ID make ToDictionary throw ArgumentException.
            var dimensionAndMembersByID = dimensionsAndMembers.ToDictionary(x => x.Key.ID, x => x);

            // Keeps only the view's IDs that exist in the input and drops the rest, and a missing
            // axis gives an empty dictionary. A dimension the view puts on no axis appears in none
            // of the three outputs. An ID listed twice on one axis makes ToDictionary throw.
            pageDimensions = (viewDefinition.Definition.PageAxis?.Pages ?? new ViewDefinition.Page[0]).Where((page) => dimensionAndMembersByID.ContainsKey(page.DimensionID))
                                                                                                      .Select((page) => dimensionAndMembersByID[page.DimensionID])
                                                                                                      .ToDictionary((x) => x.Key, (x) => x.Value);

            rowDimensions = (viewDefinition.Definition.RowAxis?.DimensionIDs ?? new long[0]).Where((rowDimensionID) => dimensionAndMembersByID.ContainsKey(rowDimensionID))
                                                                                            .Select((rowDimensionID) => dimensionAndMembersByID[rowDimensionID])
                                                                                            .ToDictionary((x) => x.Key, (x) => x.Value);

            columnDimensions = (viewDefinition.Definition.ColumnAxis?.DimensionIDs ?? new long[0]).Where((colDimensionID) => dimensionAndMembersByID.ContainsKey(colDimensionID))
                                                                                                  .Select((colDimensionID) => dimensionAndMembersByID[colDimensionID])
                                                                                                  .ToDictionary((x) => x.Key, (x) => x.Value);
        }
        /// <summary>
        /// Picks one member for each page dimension named in the view's page axis. Only dimensions
        /// present in pageDimensions get an entry.
        /// </summary>
        public static Dictionary<IPivotable, IDimensionMetaData> ReadDefaultPageMembersFromView(ViewDefinition viewDefinition, IDictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions)
        {
            if (viewDefinition == null)
            {
                throw new ArgumentNullException(nameof(viewDefinition));
            }

            if (pageDimensions == null)
            {
                throw new ArgumentNullException(nameof(pageDimensions));
            }

            var selectedPageMembers = new Dictionary<IPivotable, IDimensionMetaData>();

            // Maps dimension ID to the member ID the view selected. A repeated dimension ID on the
            // page axis throws, and a missing axis or page list returns the empty result.
            var idMap = viewDefinition.Definition.PageAxis?.Pages?.ToDictionary(k => k.DimensionID, v => v.SelectedDimensionMemberID);
            if (idMap == null)
            {
                return selectedPageMembers;
            }

            foreach (var entry in idMap)
            {
                // Matches the key by ID with a linear search, because the dictionary is keyed by
                // IPivotable rather than by ID.
                var pageDimension = pageDimensions?.Keys.FirstOrDefault(k => k.ID == entry.Key);
                if (pageDimension == null)
                {
                    continue;
                }

                var member = pageDimensions[pageDimension]?.FirstOrDefault(m => m.ID == entry.Value);

                // Falls back to the first member when the saved selection is gone. Example: the
                // view selects 12 but the members are [10, 11], so member 10 is used.
                if (member == null && (pageDimensions[pageDimension]?.Any() ?? false))
                {
                    member = pageDimensions[pageDimension][0];
                }

                // The value is null when the dimension's member list is null or empty.
                selectedPageMembers.Add(pageDimension, member);
            }

            return selectedPageMembers;
        }

        /// <summary>
        /// Splits the dimensions by rule and ignores any view. The entry whose ID equals moduleID
        /// goes to rows, IDs that pass IsTimeDimension go to columns, and all others go to pages.
        /// ToList gives each output its own list, separate from the input's.
        /// </summary>
        public static void PivotAccordingToDimensionsType(long moduleID, IDictionary<IPivotable, IList<IDimensionMetaData>> dimensionsAndMembers,
            out Dictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions, out Dictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions,
            out Dictionary<IPivotable, IList<IDimensionMetaData>> columnDimensions)
        {
            pageDimensions = new Dictionary<IPivotable, IList<IDimensionMetaData>>();
            rowDimensions = new Dictionary<IPivotable, IList<IDimensionMetaData>>();
            columnDimensions = new Dictionary<IPivotable, IList<IDimensionMetaData>>();



            foreach (var dimWithMembers in dimensionsAndMembers)
            {
                // The module check runs first, so a module ID that also matches the time pattern
                // still lands in rows.
                if (dimWithMembers.Key.ID == moduleID)
                {
                    rowDimensions.Add(dimWithMembers.Key, dimWithMembers.Value.ToList());
                }
                else if (IsTimeDimension(dimWithMembers.Key.ID))
                {
                    columnDimensions.Add(dimWithMembers.Key, dimWithMembers.Value.ToList());
                }
                else
                {
                    pageDimensions.Add(dimWithMembers.Key, dimWithMembers.Value.ToList());
                }
            }
        }

        /// <summary>
        /// Tests only the decimal text of the ID. 190000000007 is "190000000007", which starts with
        /// "190" and has 12 characters, so it is true. 1900 is too short, and a negative ID starts
        /// with '-', so both are false.
        /// </summary>
        private static bool IsTimeDimension(long dimensionId)
        {
            var str = dimensionId.ToString();
            if (str.IndexOf("190") == 0 && str.Length == 12)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Loads by module when moduleID is non-zero, otherwise by view when viewID is non-zero.
        /// When both are zero, it returns null.
        /// </summary>
        public static async Task<Dictionary<IPivotable, IList<IDimensionMetaData>>> GetDimensionsAndMembersAsync(Guid workspaceID, Guid modelID,
                                                                                                                 long moduleID, Module module, long viewID,
                                                                                                                 long[] selectedPageMembers,
                                                                                                                 IDimensionRepository dimRepo, IDimensionMemberRepository memberRepo,
                                                                                                                 ILineItemRepository lineItemsRepo,
                                                                                                                 CancellationTokenSource cts = null)
        {
            Dictionary<IPivotable, IList<IDimensionMetaData>> dimensionsAndMembers = null;

            if (moduleID != 0)
            {
                // Awaits the repository's observable sequence collected into one list, so all
                // dimensions are read before any members are.
                var dimensionsInModule = await dimRepo.Read(workspaceID, modelID, moduleID, cts?.Token ?? default).ToList();

                dimensionsAndMembers = new Dictionary<IPivotable, IList<IDimensionMetaData>>();
                // List dimensions are added before Time, Tag and Bool ones, which sets the
                // dictionary's insertion order. Dimensions of any other type are not included.
                foreach (var dim in dimensionsInModule.Where(d => d.Type == DimensionType.List))
                {
                    var tmp = await memberRepo.Read(workspaceID, modelID, moduleID, dim.ID, cts?.Token ?? default).ToList();
                    dimensionsAndMembers.Add(dim, new List<IDimensionMetaData>(tmp));
                }
                foreach (var dim in dimensionsInModule.Where(d => d.Type == DimensionType.Time
                || d.Type == DimensionType.Tag
                || d.Type == DimensionType.Bool))
                {
                    var tmp = await memberRepo.Read(workspaceID, modelID, moduleID, dim.ID, cts?.Token ?? default).ToList();
                    dimensionsAndMembers.Add(dim, new List<IDimensionMetaData>(tmp));
                }

                // Line items become the members of one extra entry keyed by the module object
                // itself.
                var lineItems = await GetLineItemsWithOwnAxiWorkaroundAsync(workspaceID, modelID, moduleID, module?.Dimensions, lineItemsRepo, cts);
                var tmp2 = lineItems.Select(x => new LineItemsDimension(x) as IDimensionMetaData);
                dimensionsAndMembers.Add(module, tmp2.ToList());
            }
            else if (viewID != 0)
            {
                // The first attempt passes the caller's selected page members, copied into a new
                // list, along with the caller's token.
                dimensionsAndMembers = await GetDimensionAndMembersInView(workspaceID,
                                                                            modelID,
                                                                            moduleID,
                                                                            viewID,
                                                                            new Dictionary<long, long>(),
                                                                            new List<long>(selectedPageMembers),
                                                                            cts?.Token ?? default, module, dimRepo, memberRepo, lineItemsRepo);
                // On a null result, it retries with a null map, no selected page members and the
                // default token, so cts cannot cancel the retry.
                if (dimensionsAndMembers == null)
                {
                    dimensionsAndMembers = await GetDimensionAndMembersInView(workspaceID, modelID, moduleID, viewID, null, new List<long>(), default, module, dimRepo, memberRepo, lineItemsRepo);
                }
            }

            return dimensionsAndMembers;
        }

        /// <summary>
        /// Returns true once the repository has filled the range. An exception from that call
        /// propagates to the caller instead.
        /// </summary>
        public static async Task<bool> PopulateSpecifiedRange(ISheet sheet, ICellRepository cellRepo, INamedRangeRepository rangeRepo, CellFactory cellFactory, IIndexedRange range)
        {
            await cellRepo.PopulateIndexedRange<PositionedCell>(range);

            return true;
        }

        public static async Task PopulatePivotablesInConnection(DorriliaConnection connection)
        {
            if (connection is ViewConnection viewConnection)
            {
                // Resets the working view definition to the persisted one before the rest of the
                // connection is rebuilt from persisted data.
                viewConnection.ViewDefinition = viewConnection.PersistentViewDefinition;
            }

            await PopulatePivotablesInQueryConnection(connection);
        }

        /// <summary>
        /// Rebuilds every pivot group of the connection from its persisted page, row and column
        /// data, discarding whatever the connection held before.
        /// </summary>
        private static async Task PopulatePivotablesInQueryConnection(DorriliaConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }
            // All three persisted collections are required, because each one is walked below.
            if (connection.PersistentPageData == null)
            {
                throw new ArgumentNullException("connection.PersistentPageData is null - connection cannot be sync'd");
            }
            if (connection.PersistentRowData == null)
            {
                throw new ArgumentNullException("connection.PersistentRowData is null - connection cannot be sync'd");
            }
            if (connection.PersistentColumnData == null)
            {
                throw new ArgumentNullException("connection.PersistentColumnData is null - connection cannot be sync'd");
            }

            var pageDimensions = new Dictionary<IPivotable, IList<IDimensionMetaData>>();
            var defaultPageMembers = new Dictionary<long, IDimensionMetaData>();

            // Each page group is one dimension, its key is the dimension ID, and its entries carry
            // member IDs and selection flags.
            foreach (PageConnectionGroup pcg in connection.PersistentPageData)
            {
                var dimenensionID = pcg.Key;

                var members = pcg.Select(x => new DimensionMember
                {
                    ID = x.MemberId,
                    IsSelected = x.IsSelected
                }).ToArray();
                // The flag is true only when Version is exactly "3.0".
                SetDimenensionMemberIsSelectedStates(members, pcg, connection.Version == "3.0");

                // A per-dimension active member overrides the group's saved selection. If the
                // dictionary holds the key with a null value, the ID is null, so the first
                // selected member is used.
                var activePageMemberID =
                    (connection.ActivePageMemberByDimID != null && connection.ActivePageMemberByDimID.ContainsKey(pcg.Key)) ?
                    connection.ActivePageMemberByDimID[pcg.Key]?.ID : pcg.SelectedMemberId;

                // Uses the preferred member only while it is still selected, otherwise the first
                // selected member. If no member is selected, this is null and no name is set.
                var defaultMember = members.FirstOrDefault(x => x.ID == activePageMemberID && x.IsSelected)
                    ?? members.FirstOrDefault(x => x.IsSelected);

                if (defaultMember != null)
                {
                    // The name comes from the group's SelectedMemberName even when the
                    // first-selected fallback supplied the member.
                    defaultMember.Name = pcg.SelectedMemberName;
                }
                // A null value is stored when no member is selected, and a repeated dimension ID
                // makes Add throw.
                defaultPageMembers.Add(dimenensionID, defaultMember);
                // A new Dimension carries the group's ID and name as the key, with the member
                // array as its list.
                pageDimensions.Add(new Dimension { ID = dimenensionID, Name = pcg.DimensionName }, members);
            }

            var rowDimensions = new Dictionary<IPivotable, IList<IDimensionMetaData>>();
            foreach (var prg in connection.PersistentRowData)
            {
                // Row and column dimensions are rebuilt with their ID only and no name.
                var d = new Dimension { ID = prg.Key };

                var members = prg.Select(x => new DimensionMember
                {
                    ID = x.dim,
                    IsSelected = x.selected
                }).ToArray();

                // Rows and columns always pass false here, whatever the connection's version.
                SetDimenensionMemberIsSelectedStates(members, prg, false);
                rowDimensions.Add(d, members);
            }

            var columnDimensions = new Dictionary<IPivotable, IList<IDimensionMetaData>>();
            foreach (var pcg in connection.PersistentColumnData)
            {
                var d = new Dimension { ID = pcg.Key };
                var members = pcg.Select(x => new DimensionMember
                {
                    ID = x.dim,
                    IsSelected = x.selected
                }).ToArray();
                SetDimenensionMemberIsSelectedStates(members, pcg, false);
                columnDimensions.Add(d, members);
            }

            // Hands the three rebuilt groups and the default page members to the connection in one
            // call.
            connection.UpdateData(pageDimensions, rowDimensions, columnDimensions, defaultPageMembers, false);
        }


        /// <summary>
        /// Copies the persisted view definition and then runs the shared path, which also makes
        /// that copy for a ViewConnection.
        /// </summary>
        static async Task PopulatePivotablesInViewConnection(ViewConnection connection)
        {
            connection.ViewDefinition = connection.PersistentViewDefinition;
            await PopulatePivotablesInConnection(connection);
        }
    }
}
