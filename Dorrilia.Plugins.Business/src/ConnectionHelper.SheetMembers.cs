/*
 * Works out which dimension member IDs a user has placed on a worksheet for a query or view
 * connection, and builds a persistent view definition from a view connection's edited headers.
 * Both paths read the connection's named column and row ranges through ReadMutableRangeFromExcel,
 * passing metadata keyed by member ID, and then take the values of the DorriliaReferenceCell
 * entries. Further helpers flatten a member tree into a list and copy workspace, model and module
 * names from repositories onto a connection.
 */
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Exceptions;
using Dorrilia.Plugins.Business.Cell;
using Dorrilia.Plugins.Business.Repository;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Spreadsheet;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Range;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;
using System.Collections.Concurrent;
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
        /// Depth-first walk that appends every descendant before the member itself. For example,
        /// with A as parent of B and C, and B as parent of D, the list becomes D, B, C, A.
        /// </summary>
        private static void BuildPivotObjectItem(IDimensionMetaData member, List<IDimensionMetaData> temporaryMembersList, List<IDimensionMetaData> flatList)
        {
            var members = temporaryMembersList.Where(x => x.ParentID == member.ID).ToList();

            // Direct children are removed from the shared working list before recursing, so later
            // searches scan fewer items and a child is not picked up again by another call on the
            // same list.
            temporaryMembersList.RemoveAll(x => x.ParentID == member.ID);

            members.ForEach(x => BuildPivotObjectItem(x, temporaryMembersList, flatList));

            flatList.Add(member);
        }
        
        /// <summary>
        /// Updates the workspace name only when the repository is present and holds the
        /// connection's workspace ID; otherwise the existing name is kept. Model and module names
        /// are then refreshed.
        /// </summary>
        private static async Task UpdateFullBreadcrumbInfo(DorriliaConnection connection, IWorkspaceRepository workspaceRepo,
            BoundModelRepository modelRepo, BoundModuleRepository moduleRepo, CancellationToken ct)
        {
            // ToEnumerable blocks while the observable read finishes, so the whole workspace list
            // is collected before the lookup.
            var workspaces = workspaceRepo?.Read(ct).ToEnumerable().ToList();
            connection.WorkSpaceName = workspaces?.FirstOrDefault(w=>w.ID == connection.WorkspaceID)?.Name ?? connection.WorkSpaceName;

            await UpdateConnectionNameInfo(connection, modelRepo, moduleRepo, ct);
        }

        /// <summary>
        /// Each name is overwritten only when an item with the connection's matching ID is found,
        /// so an unknown model or module keeps its previous name.
        /// </summary>
        private static async Task UpdateConnectionNameInfo(DorriliaConnection connection, BoundModelRepository modelRepo, BoundModuleRepository moduleRepo, CancellationToken ct)
        {
            var models = modelRepo.Read(ct).ToEnumerable().ToList();
            if (models != null && models.Any(m => m.ID == connection.ModelID))
            {
                connection.ModelName = models.First(m => m.ID == connection.ModelID).Name;
            }

            var modules = moduleRepo.Read(ct).ToEnumerable().ToList();
            if (modules != null && modules.Any(m => m.ID == connection.ModuleID))
            {
                connection.ModuleName = modules.First(m => m.ID == connection.ModuleID).Name;
            }
        }

        /// <summary>
        /// Returns a set of IDs that match dimension metadata (directly supplied by the Connection framework)
        /// that users have modified in the current worksheet. 
        /// </summary>
        public static async Task<IEnumerable<long>> FindDimensionMemberIDsOnSheet(ISheet sheet, QueryConnection connection, INamedRangeRepository rangeRepo, ICellRepository cellRepo, CellFactory cellFactory, CancellationToken cancellationToken)
        {
            // The change report is combined with the row and column dimensions to build the
            // metadata used when reading cells back from the sheet.
            var connectionChanges = connection.GenerateChangeReport();
            // Unlike the view overload, only what GetSelected returns from each axis contributes
            // metadata here.
            var rows = GetSelected(connection.RowDimensions);
            var columns = GetSelected(connection.ColumnDimensions);

            var excelMetaData = GetExcelMetaData(rows.Values, columns.Values, connectionChanges);

            var columnRange = await ReadMutableRangeFromExcel(sheet, cellRepo, rangeRepo, cellFactory, connection.GetColumnRangeName(), excelMetaData);
            var rowRange = await ReadMutableRangeFromExcel(sheet, cellRepo, rangeRepo, cellFactory, connection.GetRowRangeName(), excelMetaData);

            // Column headers are read row by row and row headers column by column. Distinct is
            // applied to each axis separately, so an ID present on both axes appears twice in the
            // result.
            var columnPartialMemberIDs = columnRange.GetRowEnumerable().SelectMany(x => x).OfType<DorriliaReferenceCell>().Select(y => y.Value).Distinct();
            var rowPartialMemberIDs = rowRange.GetColumnEnumerable().SelectMany(x => x).OfType<DorriliaReferenceCell>().Select(y => y.Value);

            return rowPartialMemberIDs.Distinct().Concat(columnPartialMemberIDs);
        }

        /// <summary>
        /// Same flow as the query overload, but it uses every row and column dimension and keeps
        /// duplicate IDs.
        /// </summary>
        public static async Task<IEnumerable<long>> FindDimensionMemberIDsOnSheet(ISheet sheet, ViewConnection connection, INamedRangeRepository rangeRepo, ICellRepository cellRepo, CellFactory cellFactory, CancellationToken cancellationToken)
        {
            var connectionChanges = connection.GenerateChangeReport();
            var rows = connection.RowDimensions;
            var columns = connection.ColumnDimensions;
            var excelMetaData = GetExcelMetaData(rows.Values, columns.Values, connectionChanges);

            var columnRange = await ReadMutableRangeFromExcel(sheet, cellRepo, rangeRepo, cellFactory, connection.GetColumnRangeName(), excelMetaData);
            var rowRange = await ReadMutableRangeFromExcel(sheet, cellRepo, rangeRepo, cellFactory, connection.GetRowRangeName(), excelMetaData);

            var columnPartialMemberIDs = columnRange.GetRowEnumerable().SelectMany(x => x).OfType<DorriliaReferenceCell>().Select(y => y.Value);
            var rowPartialMemberIDs = rowRange.GetColumnEnumerable().SelectMany(x => x).OfType<DorriliaReferenceCell>().Select(y => y.Value);

            return rowPartialMemberIDs.Concat(columnPartialMemberIDs);
        }

        /// <summary>
        /// Lazily drops NullCell entries from each inner sequence and skips sequences left empty.
        /// For example, [[Null, X], [Null]] yields only [X].
        /// </summary>
        public static IEnumerable<IEnumerable<PositionedCell>> RemoveNullCells(this IEnumerable<IEnumerable<PositionedCell>> cells)
        {
            foreach (var cellRow in cells)
            {
                var newCells = cellRow.Where(cell=>!(cell.Cell is NullCell));

                if (newCells.Any())
                    yield return newCells;
            }
        }

        /// <summary>
        /// Return a ViewDefinition describing a persistent version of this ViewConnection.
        /// </summary>
        public static async Task<ViewDefinition> GeneratePersistentViewDefinition(ISheet sheet,
            ViewConnection connection, INamedRangeRepository rangeRepo, ICellRepository cellRepo, CellFactory cellFactory, IEnumerable<long> rowMemberIds, IEnumerable<long> colMemberIds, CancellationToken cancellationToken)
        {
            // Every supplied ID is marked as RemovedMetaData for reading. ToDictionary throws if
            // the same ID is passed twice.
            var columnPartialMetaData = colMemberIds.ToDictionary(x => x, x => (IDimensionMetaData)new RemovedMetaData(x));
            var rows = rowMemberIds.ToDictionary(x => x, x => (IDimensionMetaData)new RemovedMetaData(x));

            var columnRange = await ReadMutableRangeFromExcel(sheet, cellRepo, rangeRepo, cellFactory, connection.GetColumnRangeName(), columnPartialMetaData);
            var rowRange = await ReadMutableRangeFromExcel(sheet, cellRepo, rangeRepo, cellFactory, connection.GetRowRangeName(), rows);

            // Each column of the column header block is one header tuple, so it is enumerated by
            // column. Rows are enumerated by row further down.
            var cleanedColumns = columnRange.GetColumnEnumerable().RemoveNullCells();

            // A duplicate is detected when the distinct count under DuplicateHeaderComparer is
            // smaller. For example, 3 columns with 2 distinct values throws. The cleaned sequence
            // is lazy and is enumerated again for each Count.
            if (cleanedColumns.Count() != cleanedColumns.Distinct(new DuplicateHeaderComparer()).Count())
                throw new DuplicateAxisInViewException(DimensionAxis.Column);

            var cleanedRows = rowRange.GetRowEnumerable().RemoveNullCells();
            if (cleanedRows.Count() != cleanedRows.Distinct(new DuplicateHeaderComparer()).Count())
                throw new DuplicateAxisInViewException(DimensionAxis.Row);

            // The nesting depth is the number of persistent dimensions on each axis. Only header
            // tuples with exactly that many reference cells are kept below.
            int rowsNestedCount = connection.PersistentRowData.Count();
            int columnsNestedCount = connection.PersistentColumnData.Count();

            var newViewDefinition = new ViewDefinition
            {
                ID = connection.ViewID,
                Name = connection.ViewName,
                Version = connection.ViewVersion
            };

            // Row tuples come from the raw row range, not the cleaned one, so the length filter
            // drops incomplete tuples. For example, with two nested row dimensions, a row that
            // holds only one reference cell is skipped.
            var newRows = new ViewDefinition.Axis
            {
                Version = connection.RowVersion,
                DimensionIDs = connection.PersistentRowData.Select(x => x.Key).ToArray(),
                DimensionMembersIDs = rowRange.GetRowEnumerable().OfType2d<DorriliaReferenceCell>()
                    .Select(row => row.Select(cell => cell.Value).ToArray()).Where(x => x.Length == rowsNestedCount).ToArray(),
            };

            // Column tuples are built the same way, one tuple per column whose reference-cell
            // count equals the column nesting depth.
            var newColumns = new ViewDefinition.Axis
            {
                Version = connection.ColumnVersion,
                DimensionIDs = connection.PersistentColumnData.Select(x => x.Key).ToArray(),
                DimensionMembersIDs = columnRange.GetColumnEnumerable().OfType2d<DorriliaReferenceCell>()
                    .Select(x => x.Select(y => y.Value).ToArray()).Where(x => x.Length == columnsNestedCount).ToArray()
            };
            // Each page entry supplies its dimension ID and selected member. The available member
            // IDs are taken from Item1 of each element.
            var newPages = new ViewDefinition.PageAxis
            {
                Version = connection.PageVersion,    
                Pages = connection.PersistentPageData.Select(x => new ViewDefinition.Page()
                {
                    DimensionID = x.Key,
                    SelectedDimensionMemberID = x.SelectedMemberId,
                    DimensionMemberIDs =x.Select(y=>y.Item1).ToArray()
                }).ToArray()
            };

            // The definition carries the connection's view ID, name and version, along with
            // separate versions for the row, column and page axes.
            newViewDefinition.Definition = new ViewDefinition.AxesDefinition
            {
                PageAxis = newPages,
                ColumnAxis = newColumns,
                RowAxis = newRows
            };

            return newViewDefinition;
        }
    }
}
