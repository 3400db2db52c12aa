/*
 * Writes a connection's grid of headers and cell values onto a sheet and keeps track of
 * placeholder header members, which carry negative IDs. Write first places or removes the
 * connection description, which moves the start cell. It then builds a grid shape from the
 * selected dimension members and lays out the column header, row header and cell ranges from that
 * shape. Next it fills the cell range, saves writable values, clears the previous data area and
 * sends everything to Excel. The ReadCellData overloads key each cell by a hash of its positive
 * metadata IDs, so placeholder headers never enter those keys.
 */
using Dorrilia.CoreLib.Collections.Generic;
using Dorrilia.CoreLib.Collections.Generic2d;
using Dorrilia.CoreLib.Hashing;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Business.GridShape;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Business.Models;
using Dorrilia.Plugins.Business.Repository;
using Dorrilia.Plugins.Business.Cell;
using Dorrilia.Plugins.Data.Quatavio.Models;
using Dorrilia.Plugins.Data.Models;
using CellData = Dorrilia.Plugins.Data.Models.CellData;
using DimensionMember = Dorrilia.Plugins.Data.Models.DimensionMember;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Cell.Styling;
using Dorrilia.Spreadsheet.Excel.Cell;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Messages;
using Dorrilia.Spreadsheet.Range;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;

using Dorrilia.CoreLib;
using Dorrilia.Integrations.Common.Settings;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrilia.Plugins.Business
{
    public static partial class ConnectionHelper
    {
        /// <summary>
        /// Makes sure placeholder headers are counted when header changes are hashed. When no
        /// modified dimensions are given, it builds one list of dimensionCount placeholders with
        /// negated IDs. For example, dummyRangeStart 3 and dimensionCount 2 give IDs -3 and -4, and
        /// dummyRangeStart then becomes 5. Placeholders already in headerRange are recorded as
        /// removed, or missing ones are recorded as added, depending on whether addedMetaData
        /// already holds entries.
        /// </summary>
        public static List<List<IDimensionMetaData>> AddRemoveDummyHeadersNonCartesian(IMutableShapeRange headerRange, List<List<IDimensionMetaData>> modifiedDimensions, int dimensionCount, LinkedList<SeedFactorHash<long>> addedMetaData, LinkedList<SeedFactorHash<long>> removedMetaData, ref int dummyRangeStart)
        {
            if (!modifiedDimensions.Any())
            {
                //we need to create a modified dimensionmembers list that contains all of our dummy headers.
                modifiedDimensions = new List<List<IDimensionMetaData>>
                {
                    Enumerable.Range(dummyRangeStart, dimensionCount).Select(i => new DimensionMember { ID = -i }).ToList<IDimensionMetaData>()
                };
                // Advancing the shared counter keeps the next batch of placeholder IDs from
                // colliding with this one.
                dummyRangeStart += dimensionCount;
            }

            //cells can contain empty metadata that was a dummy - we need to compare those too in case columns have been reordered.
            List<long> dummyHeaderIds = headerRange.GetColumnEnumerable()
                .SelectMany(c => c.ToList())
                .Select(c => c.Cell)
                .OfType<DorriliaReferenceCell>()
                .Where(d => d.MetaData.ID < 0)
                .Select(d => d.MetaData.ID).ToList();

            // Each placeholder ID found on the sheet is hashed on its own and appended to
            // removedMetaData, one entry per ID.
            if (addedMetaData.Count > 0)
            {
                //if we have added some metadata, then we have no removed it. so just make sure we don't try to remove
                //any of our dummy ids from what we already have on the sheet.
                dummyHeaderIds.ForEach(d => removedMetaData.AddLast(d.GetSeedFactorHash()));
            }
            else
            {
                //otherwise, check if any of our modified data has dummy headers that are not on the sheet. this will happen
                //when we need to move blocks around - so just make sure they are added.
                if (modifiedDimensions.Any(c => c.Any(d => d.ID < 0 && !dummyHeaderIds.Contains(d.ID))))
                {
                    //just create a hash of the lot, except if they are already on the sheet.
                    IEnumerable<long> leftOvers = modifiedDimensions.FirstOrDefault()?.Select(d => d.ID);
                    // The IDs of the first modified dimension list, positive ones included, are
                    // hashed together as one entry, even though the check above scans every list.
                    addedMetaData.AddLast(leftOvers.GetSeedFactorHash());
                }
            }

            // The result may be a newly built list rather than the argument, so callers must use
            // the returned value.
            return modifiedDimensions;
        }

        /// <summary>
        /// Returns false when cancellation is seen before or after the cell data request, and true
        /// once the data is written, the column widths are sized and the sheet-added message is
        /// published. startingCell changes as the description is written or removed, so every later
        /// range is placed relative to the adjusted value.
        /// </summary>
        public static async Task<bool> Write(ISheet sheet, DorriliaConnection connection, IExcelConnection excelConnection,
            ImmutableVector startingCell,
            INamedRangeRepository rangeRepo,
            ISheetRepository sheetRepo,
            ICellRepository cellRepo,
            IQSRRepository<CellData> cellDataRepo,
            CellFactory cellFactory,
            IWorkbookSettings writeSettings,
            IConnectedWorksheetRepository connectedWorksheetRepository,
            CancellationToken cancellationToken = default,
            IProgress<RefreshProgressState> reportProgress = default)
        {
            if (sheet == null)
            {
                throw new ArgumentNullException(nameof(sheet));
            }

            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            if (rangeRepo == null)
            {
                throw new ArgumentNullException(nameof(rangeRepo));
            }

            if (cellDataRepo == null)
            {
                throw new ArgumentNullException(nameof(cellDataRepo));
            }

            if (cellFactory == null)
            {
                throw new ArgumentNullException(nameof(cellFactory));
            }

            // This stays default when connection details are hidden and is passed to
            // WriteDataToExcel in that state.
            IndexedRange descriptionRange = default;
            if (writeSettings.DisplayConnectionDetails)
            {
                (IndexedRange description, ImmutableVector endLocation) = await WriteConnectionDescription(connection, sheet, sheetRepo, rangeRepo, cellRepo, writeSettings, startingCell);
                descriptionRange = description;
                // The grid is shifted by the description's extent so that the two do not overlap.
                startingCell += endLocation;
            }
            else
            {
                ImmutableVector removedSize = await RemoveConnectionDescription(connection, sheet, sheetRepo, rangeRepo, cellRepo);
                // Removing the description pulls the grid back by the size it occupied; for
                // example, a start of (0,5) with a removed size of (0,3) becomes (0,2).
                startingCell -= removedSize;
            }

            // The old data rectangle is captured before anything is written so that it can be
            // cleared later.
            ImmutableRectangle? existingRect = await GetExistingSheetDataRectangle(sheet, connection, rangeRepo);

            bool isDense = true;
            IGridShape<IDimensionMetaData> gridShape;
            IEnumerable<IEnumerable<IDimensionMetaData>> columns;
            IEnumerable<IEnumerable<IDimensionMetaData>> rows;
            // View connections take their header metadata lists as-is and use a hashed grid shape
            // with isDense false. Other connections keep only the selected members of each
            // dimension and use a pure-maths shape.
            if (connection is ViewConnection)
            {
                isDense = false;
                //column and row sizes are the listsizes
                columns = connection.GetColumnHeadersMetaData().ToArray();
                rows = connection.GetRowHeadersMetaData().ToArray();


                gridShape = new HashedGridShape<IDimensionMetaData>(rows, columns,
                    connection.ActivePageMemberByDimID?.Values,
                    connection.ColumnDimensions.Any(c => !c.Value.Any(d => d.IsSelected)) ? 0 : default(int?),
                    connection.RowDimensions.Any(r => !r.Value.Any(d => d.IsSelected)) ? 0 : default(int?)
                );
            }
            else
            {
                //find only those metadatas that are selected.
                columns = connection.ColumnDimensions.Values.Select((IList<IDimensionMetaData> dimension) => dimension.Where(member => member.IsSelected).ToArray()).ToArray();
                rows = connection.RowDimensions.Values.Select((IList<IDimensionMetaData> dimension) => dimension.Where(member => member.IsSelected).ToArray()).ToArray();

                // The last two arguments are 0 when any column or row dimension has no selected
                // member, and null otherwise.
                gridShape = new PureMathsGridShape<IDimensionMetaData>(rows, columns,
                    connection.ActivePageMemberByDimID.Values,
                    connection.ColumnDimensions.Any(c => !c.Value.Any(d => d.IsSelected)) ? 0 : default(int?),
                    connection.RowDimensions.Any(r => !r.Value.Any(d => d.IsSelected)) ? 0 : default(int?)
                );
            }

            // Column Headers are first row and Rows headers are first column, cells is the bit in the middle
            int borderCount = 1;
            // borderCount is passed by ref through both header ranges, so the row header range
            // continues the count left by the column header range.
            NamedMutableShapeRange colHeaderRange = CreateRangeFromConnection(
                connection.GetColumnRangeName(),
                sheet,
                columns,
                gridShape.ColumnMetaDataRectangle.Offset + startingCell,
                IteratorOrientation.Vertically,
                isDense,
                ref borderCount,
                borderLineStyle: BorderLineStyle.ThickLine
            );

            NamedMutableShapeRange rowHeaderRange = CreateRangeFromConnection(
                connection.GetRowRangeName(),
                sheet,
                rows,
                gridShape.RowMetaDataRectangle.Offset + startingCell,
                IteratorOrientation.Horizontally,
                isDense,
                ref borderCount,
                borderLineStyle: BorderLineStyle.ThickLine
            );

            ImmutableVector cellStartingPosition = gridShape.CellDataRectangle.Offset + startingCell;
            // The cell range is the grid shape's cell rectangle moved by startingCell, and it
            // shares its origin with the header ranges.
            IndexedRange cellRange = new IndexedRange(sheet, new ImmutableRectangle(cellStartingPosition,
                gridShape.CellDataRectangle.Size));

            // Returning here leaves the sheet untouched apart from the description step above.
            if (cancellationToken.IsCancellationRequested)
            {
                return false;
            }
            reportProgress?.Report(RefreshProgressState.RequestingCellData);

            // When either side of the cell rectangle is zero, the cell range stays unpopulated,
            // but the headers are still cleared and written below.
            if (gridShape.CellDataRectangle.Width > 0 && gridShape.CellDataRectangle.Height > 0)
            {
                await PopulateCellDataRange(cellRange, gridShape, sheet, cellDataRepo, cellFactory, cancellationToken, reportProgress: reportProgress, isConnectionWritable: connection.IsWritable);
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return false;
            }

            reportProgress?.Report(RefreshProgressState.SavingWritables);

            // For writable connections, the populated cells are read back and keyed by their
            // metadata hash, and their state and value are stored for this sheet and connection.
            if (connection.IsWritable)
            {
                IDictionary<SeedFactorHash<long>, (ImmutableVector position, byte state, object value)> cellValues = ReadCellData(gridShape, cellRange);
                WriteLardProperty(sheet, connection.ID, connectedWorksheetRepository, cellValues);
            }

            // Clearing the previous rectangle before writing stops cells from an older, larger
            // layout from staying on the sheet.
            if (existingRect != null)
            {
                await cellRepo.Clear(sheet, existingRect.Value);
            }

            reportProgress?.Report(RefreshProgressState.WritingCellData);

            await WriteDataToExcel(excelConnection, sheetRepo, rangeRepo, cellRepo, sheet,
                applyDorriliaStyling: true,
                applyDorriliaFormatting: true,
                false,
                rowHeaderRange,
                colHeaderRange,
                cellRange,
                descriptionRange
            );
            // Column widths are auto-sized from the grid's left edge through the right edge of the
            // column headers.
            await sheetRepo.AutoCellWidth(sheet, startingCell.X, colHeaderRange.X + colHeaderRange.Width);

            MessageQueueSingleton.Queue.Publish(new OnSheetAddedMessage(sheet.ID, sheet.Name));

            return true;
        }

        private static void WriteLardProperty(ISheet sheet, Guid connectionId,
            IConnectedWorksheetRepository connectedWorksheetRepository,
            IDictionary<SeedFactorHash<long>, (ImmutableVector position, byte state, object value)> cellValues)
        {
            // The position from each entry is dropped, and only the state byte and value are kept
            // under the same hash key.
            connectedWorksheetRepository.SaveWorksheetConnectionLardData(sheet.ID, connectionId, new WritableValues<(byte, object)>(cellValues.ToDictionary(k => k.Key, v => (v.Value.Item2, v.Value.Item3))));
        }

        private static IDictionary<SeedFactorHash<long>, (ImmutableVector position, byte state, object value)> ReadCellData(IGridShape<IDimensionMetaData> gridShape, IndexedRange cellRange)
        {
            // Only metadata with a positive ID goes into the key, so placeholder headers (negative
            // IDs) and zero IDs never change a cell's hash.
            return ReadCellDataFromSheet(position => gridShape.GetMetaData(position).Select(x => x.Item1).Where(i => i.ID > 0).ToArray(), cellRange);
        }

        private static IDictionary<SeedFactorHash<long>, (ImmutableVector position, byte state, object value)> ReadCellData(IGridShape<IDimensionDataType> gridShape, IndexedRange cellRange)
        {
            return ReadCellDataFromSheet(position => gridShape.GetMetaData(position).Select(x => x.Item1).Where(i => i.ID > 0).ToArray(), cellRange);
        }

        private static IDictionary<SeedFactorHash<long>, (ImmutableVector position, byte state, object value)> ReadCellData(IGridShape<long> gridShape, IndexedRange cellRange)
        {
            // The raw long IDs are wrapped as ExpectedMetaData after the same positive-ID filter,
            // which gives the sheet reader the same element shape as the other overloads.
            return ReadCellDataFromSheet(position => gridShape.GetMetaData(position).Select(x => x.Item1).Where(i => i > 0).Select(item => new ExpectedMetaData(item)).ToArray(), cellRange);
        }
    }
}
