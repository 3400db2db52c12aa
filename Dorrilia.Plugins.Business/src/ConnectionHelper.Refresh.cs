/*
 * Refreshes a connected worksheet from its connection and, separately, syncs a connection's stored
 * header choices with what is already on a sheet. Refresh reads the current row and column header
 * ranges from the sheet, turns the connection's change report into deferred header edits, and
 * writes or removes the connection description block. It shifts both header ranges vertically to
 * match that block, then applies the edits. It then builds a grid shape from the connection and
 * one from the sheet's headers, fills and writes the data area, and, for writable connections,
 * records the cell data and publishes a refreshed message. The edits are listed before the ranges
 * move but run only after the move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Collections.Generic2d;
using Dorrilia.CoreLib.Hashing;
using Dorrilia.CoreLib.Linq2d;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Business.Cell;
using Dorrilia.Plugins.Business.GridShape;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Business.Models;
using Dorrilia.Plugins.Business.Repository;
using Dorrilia.Plugins.Business.Messages;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Spreadsheet;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Cell.Styling;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Range;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;
using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.Plugins.Business
{
    public static partial class ConnectionHelper
    {
        #region Sheet Refresh

        /// <summary>
        /// The header ranges must be read before the description block is written or removed,
        /// because that step moves both ranges by the same vertical offset. Cancellation is checked
        /// before and after cell data is requested, and the final description rewrite is skipped
        /// once cancellation is requested.
        /// </summary>
        public static async Task Refresh(ISheet sheet,
            DorriliaConnection connection,
            INamedRangeRepository rangeRepo,
            ICellRepository cellRepo,
            IQSRRepository<CellData> cellDataRepo,
            CellFactory cellFactory,
            ISheetRepository sheetRepo,
            IWorkbookSettings settings,
            IConnectedWorksheetRepository connectedWorksheetRepository,
            CancellationToken cancellationToken,
            IExcelConnection excelConnection,
            IProgress<RefreshProgressState> reportProgress = null,
            bool removeAutoFilter = false)
        {
            // The change report is taken once and shared by the member lookup and by both
            // header-update paths, so they work from the same snapshot.
            var changeReport = connection.GenerateChangeReport();

            // Only selected members are kept per dimension; a dimension whose member list is null
            // maps to an empty list rather than being dropped.
            var selectedRowDimensions = GetSelected(connection.RowDimensions);
            var selectedColDimensions = GetSelected(connection.ColumnDimensions);

            var rowHeadersMetadataNonCartesian = connection.GetRowHeadersMetaData();
            var colHeadersMetadataNonCartesian = connection.GetColumnHeadersMetaData();
            // Page metadata comes as nested sequences and is flattened into one sequence for the
            // grid shape.
            var pagesMetatdataNonCartesian = connection.GetPagesMetaData().SelectMany(x => x);

            // The members that may appear on the sheet let the range reader recognise existing
            // header cells in both the row and column ranges.
            var possibleExcelMembers = GetExcelMetaData(selectedRowDimensions.Values, selectedColDimensions.Values, changeReport);

            var columnRange = await ReadMutableRangeFromExcel(sheet, cellRepo, rangeRepo, cellFactory, connection.GetColumnRangeName(), possibleExcelMembers);
            var rowRange = await ReadMutableRangeFromExcel(sheet, cellRepo, rangeRepo, cellFactory, connection.GetRowRangeName(), possibleExcelMembers);

            if (removeAutoFilter)
                excelConnection.RemoveAutoFilters(sheet);

            IEnumerable<Action<ISheet>> sheetChanges;
            // Query connections update headers from the selected dimension members, other
            // connections from header metadata; ToList builds the edit list now, while the ranges
            // still sit at their pre-shift positions.
            if (connection is QueryConnection)
                sheetChanges = UpdateRangesFromConnection(selectedRowDimensions, selectedColDimensions, changeReport, rowRange, columnRange).ToList();
            else
                sheetChanges = UpdateRangesFromConnection_NonCartesian(rowHeadersMetadataNonCartesian, colHeadersMetadataNonCartesian, changeReport, rowRange, columnRange).ToList();


            // Holds the vertical shift applied to both header ranges, positive when a description
            // block is written above them and negative when one is removed.
            int rangeYTranslation;
            if (settings.DisplayConnectionDetails)
            {
                // Connections converted from the legacy format use the shifted description writer;
                // only the end position's Y is used.
                if (connection.ConvertedFromLegacy.Key)
                {
                    var (_, newConnectionDetailsEndPosition) = await WriteConnectionDescription_Shifted(connection, sheet, sheetRepo, rangeRepo, cellRepo, settings);
                    rangeYTranslation = newConnectionDetailsEndPosition.Y;
                }
                else
                {
                    var (_, newConnectionDetailsEndPosition) = await WriteConnectionDescription(connection, sheet, sheetRepo, rangeRepo, cellRepo, settings);
                    rangeYTranslation = newConnectionDetailsEndPosition.Y;
                }


                // The shift is purely vertical, for example a description ending at Y = 4 moves
                // both header ranges down four rows.
                var displayRowTranslation = new ImmutableVector(0, rangeYTranslation);

                columnRange.Translate(displayRowTranslation);
                rowRange.Translate(displayRowTranslation);
            }
            else
            {
                // Removing the block moves the headers up by its end row, for example an end
                // position with Y = 4 gives a translation of -4.
                var connectionDetailsEndPosition = await RemoveConnectionDescription(connection, sheet, sheetRepo, rangeRepo, cellRepo);

                rangeYTranslation = -connectionDetailsEndPosition.Y;
                var displayRowTranslation = new ImmutableVector(0, rangeYTranslation);

                columnRange.Translate(displayRowTranslation);
                rowRange.Translate(displayRowTranslation);
            }

            // The deferred header edits run only after both ranges have been shifted.
            foreach (var sheetChange in sheetChanges)
                sheetChange(sheet);

            // A dimension count is forced to 0 when any dimension on that axis has a null member
            // list or no selected member; otherwise null is passed.
            var updatedGridShape = new HashedGridShape<IDimensionMetaData>(
                                        rowMetaData: rowHeadersMetadataNonCartesian,
                                        columnMetaData: colHeadersMetadataNonCartesian,
                                        pageMetaData: pagesMetatdataNonCartesian,
                                        columnDimensionCount: connection.ColumnDimensions.Any(c => c.Value == null || !c.Value.Any(d => d.IsSelected)) ? 0 : (int?)null,
                                        rowDimensionCount: connection.RowDimensions.Any(r => r.Value == null || !r.Value.Any(d => d.IsSelected)) ? 0 : (int?)null);

            // Both casts require the ranges read from the sheet to be MutableShapeRange instances;
            // only reference cells contribute metadata to the sheet-side shape.
            var excelRowDimensionMemberIDs = ((MutableShapeRange)rowRange).GetRowEnumerable()
                                                                          .OfType2d<DorriliaReferenceCell>()
                                                                          .Select2d(cell => cell.MetaData);
            var excelColDimensionMemberIDs = ((MutableShapeRange)columnRange).GetColumnEnumerable()
                                                                             .OfType2d<DorriliaReferenceCell>()
                                                                             .Select2d(cell => cell.MetaData);
            // Only selected active page members take part in the sheet-side shape.
            var pageDimensionIDs = connection.ActivePageMemberByDimID.Values.Where(x => x.IsSelected).Select(x => x);

            var excelIDsGridShape = new CompositeGridShape<IDimensionDataType>(
                // Best case scenario, that the pivot tables are the same as excel, we treat it like a typical IGridShape.
                new Lazy<IGridShape<IDimensionDataType>>(() => new HashedGridShape<IDimensionDataType>(
                                                                    rowMetaData: excelRowDimensionMemberIDs,
                                                                    columnMetaData: excelColDimensionMemberIDs,
                                                                    pageMetaData: pageDimensionIDs,
                                                                    columnDimensionCount: connection.ColumnDimensions.Any(c => c.Value == null || !c.Value.Any(d => d.IsSelected)) ? 0 : (int?)null,
                                                                    rowDimensionCount: connection.RowDimensions.Any(r => r.Value == null || !r.Value.Any(d => d.IsSelected)) ? 0 : (int?)null)),
                // Worst case scenario, that the pivot tables are completely different to excel, we treat it like a special type of IGridShape,
                //                       one that's gauranteed to end up with the same shape as the pivot table even at the cost of data lost.
                new Lazy<IGridShape<IDimensionDataType>>(() => new TreeMapGridShape<IDimensionDataType>(
                                                                    rowMetaData: excelRowDimensionMemberIDs,
                                                                    columnMetaData: excelColDimensionMemberIDs,
                                                                    pageMetaData: pageDimensionIDs,
                                                                    emptySetKey: new RemovedMetaData(long.MinValue))));

            //
            // May not render if a row and column context wasn't specified.
            //
            if (updatedGridShape.CellDataRectangle.Width > 0)
                CellStyling.ApplyHeaderStyling(columnRange, IteratorOrientation.Horizontal, BorderLineStyle.ThinLine);
            // Row header styling, like column styling above it, is applied only when the
            // connection's shape has extent on that axis.
            if (updatedGridShape.CellDataRectangle.Height > 0)
                CellStyling.ApplyHeaderStyling(rowRange, IteratorOrientation.Vertical, BorderLineStyle.ThinLine);

            // The data area starts at the column headers' X and the row headers' Y, for example
            // column headers at X = 3 and row headers at Y = 5 put the origin at (3, 5). Its size
            // comes from the sheet-side shape, which forces the lazy shapes to be evaluated.
            var dataRangeOrigin = new ImmutableVector(columnRange.X, rowRange.Y);
            var dataRange = new IndexedRange(sheet, new ImmutableRectangle(dataRangeOrigin, excelIDsGridShape.CellDataRectangle.Size));

            cancellationToken.ThrowIfCancellationRequested();
            reportProgress?.Report(RefreshProgressState.RequestingCellData);

            // Cell data is requested only when the connection's shape has both width and height;
            // otherwise the data range is left as it is.
            if (updatedGridShape.CellDataRectangle.Width > 0 && updatedGridShape.CellDataRectangle.Height > 0)
                await PopulateCellDataRange(dataRange, updatedGridShape, sheet, cellDataRepo, cellFactory, cancellationToken, excelIDsGridShape, reportProgress, connection.IsWritable);

            reportProgress?.Report(RefreshProgressState.WritingCellData);
            cancellationToken.ThrowIfCancellationRequested();

            // Stays null for read-only connections, which is why the refreshed message below is
            // only published for writable ones.
            IDictionary<SeedFactorHash<long>, (ImmutableVector VectorFromOrigin, byte Operation, object Value)> cellData = null;
            if (connection.IsWritable)
            {
                // The data area is read after population so the stored values match what was just
                // placed on the sheet.
                cellData = ReadCellData(excelIDsGridShape, dataRange);
                WriteLardProperty(sheet, connection.ID, connectedWorksheetRepository, cellData);
            }

            // Both formatting flags are the inverse of PreserveExcelFormatting, while
            // PreserveExcelFormulas is passed unchanged.
            await WriteDataToExcel(excelConnection, 
                                   sheetRepo, 
                                   rangeRepo, 
                                   cellRepo, 
                                   sheet, 
                                   !settings.PreserveExcelFormatting, 
                                   !settings.PreserveExcelFormatting, 
                                   settings.PreserveExcelFormulas, 
                                   rowRange, 
                                   columnRange, 
                                   dataRange,
                                   null);
            // The timestamp is set even when cancellation was requested after the last check; the
            // description is then written again, with the same legacy choice as above, unless
            // cancellation was requested or details are hidden.
            connection.LastRefreshed = DateTime.Now;
            if (!cancellationToken.IsCancellationRequested && settings.DisplayConnectionDetails)
                if (!connection.ConvertedFromLegacy.Key)
                    await WriteConnectionDescription(connection, sheet, sheetRepo, rangeRepo, cellRepo, settings);
                else
                    await WriteConnectionDescription_Shifted(connection, sheet, sheetRepo, rangeRepo, cellRepo, settings);

            // After a refresh the connection's version is always reset to the default version
            // string.
            connection.Version = DorriliaConnection.DefaultVersionString;

            // Subscribers receive a read-only wrapper around the cell data recorded above, keyed
            // by the same hashes.
            if(connection.IsWritable)
                MessageQueueSingleton.Queue.Publish(new ActiveWorksheetOnRefreshedMessage(connection.Guid, connection, new System.Collections.ObjectModel.ReadOnlyDictionary<SeedFactorHash<long>, (ImmutableVector VectorFromOrigin, byte Operation, object Value)>(cellData), null, true));
        }

        /// <summary>
        /// Builds a new dictionary with the same keys; each value is a fresh list of only the
        /// selected members, and is empty when the original value is null.
        /// </summary>
        private static IDictionary<IPivotable, IList<IDimensionMetaData>> GetSelected(IDictionary<IPivotable, IList<IDimensionMetaData>> dimensionSetup)
        {
            return dimensionSetup.ToDictionary(kvp => kvp.Key,
                                               kvp => (IList<IDimensionMetaData>)(kvp.Value?.Where(member => member.IsSelected) ?? new List<IDimensionMetaData>()).ToList());
        }
        #endregion

        #region Sync persistent connection data with an existing sheet.

        /// <summary>
        /// Reads which header members are on the sheet and feeds them back into the connection:
        /// query connections reconcile their members directly, and view connections get a
        /// regenerated persistent view definition.
        /// </summary>
        public static async Task SyncConnectionWithSheet(INamedRangeRepository namedRangeRepo,
                                                         ICellRepository cellDataRepo,
                                                         CellFactory cellFactory,
                                                         DorriliaConnection connection,
                                                         ISheet sheet)
        {
            // Persistent row data is nested; it is flattened, filtered to selected entries and
            // reduced to the dimension and its format pair used to find members on the sheet.
            var persistentRowData = connection.PersistentRowData.SelectMany(x => x)
                                                                .Where(x => x.selected)
                                                                .Select(x => (x.dim, x.format, x.subFormat));

            // Looks up the members from the stored row data that actually appear within the
            // connection's row range on the sheet.
            var rowMemberIdsOnSheet = await FindAllMetaDataIDsWithinSpecifiedRange(sheet, cellDataRepo, namedRangeRepo, cellFactory, connection.GetRowRangeName(), persistentRowData);

            // Column data is reduced the same way as the row data above.
            var persistentColumnData = connection.PersistentColumnData.SelectMany(x => x)
                                                                      .Where(x => x.selected)
                                                                      .Select(x => (x.dim, x.format, x.subFormat));

            var colMemberIdsOnSheet = await FindAllMetaDataIDsWithinSpecifiedRange(sheet, cellDataRepo, namedRangeRepo, cellFactory, connection.GetColumnRangeName(), persistentColumnData);

            // Connections that are neither query nor view connections match no case and are left
            // unchanged.
            switch (connection)
            {
                case QueryConnection queryConnection:
                    queryConnection.SyncConnectionWithAvailableSheetMembers(rowMemberIdsOnSheet, colMemberIdsOnSheet);
                    break;
                case ViewConnection viewConnection:
                    // The view definition is rebuilt with CancellationToken.None, so this step
                    // cannot be cancelled.
                    var viewDefinition = await GeneratePersistentViewDefinition(sheet, viewConnection, namedRangeRepo, cellDataRepo, cellFactory, rowMemberIdsOnSheet, colMemberIdsOnSheet, CancellationToken.None);
                    viewConnection.PersistentViewDefinition = viewDefinition;
                    break;
            }
        }
        #endregion
    }
}
