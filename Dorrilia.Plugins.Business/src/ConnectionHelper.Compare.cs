/*
 * Compares what a connected sheet now holds in its data area against the values last retrieved for
 * that connection, and returns the per-cell changes keyed by SeedFactorHash. Compare reads the row
 * and column header ranges and rejects duplicate headers. It then applies the connection's pending
 * header updates to the sheet and builds a grid shape that maps data positions back to dimension
 * metadata. Finally it hands the populated data range and the stored values to GetChanges. The
 * same class also reads member IDs out of a named range, and it syncs a connection's pivotables
 * and metadata, either from supplied data or by fetching them through the repositories, before
 * dispatching on the connection type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.CoreLib;
using Dorrilia.CoreLib.Hashing;
using Dorrilia.CoreLib.Linq2d;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Common.Settings;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Exceptions;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Plugins.Business.Cell;
using Dorrilia.Plugins.Business.Exceptions;
using Dorrilia.Plugins.Business.GridShape;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Business.Models;
using Dorrilia.Plugins.Business.Repository;
using Dorrilia.Plugins.Data;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Spreadsheet;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Models;
using Dorrilia.Spreadsheet.Range;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Plugins.Business
{
    public static partial class ConnectionHelper
    {
        /// <summary>
        /// Steps run in a fixed order: read headers, reject duplicates, apply update actions,
        /// re-read header metadata, build the grid shape, populate the data range, then diff
        /// against stored values. Each step depends on the sheet state left by the one before. It
        /// throws DuplicateAxisInViewException on repeated headers, and a plain Exception when the
        /// worksheet or this connection has no stored values.
        /// </summary>
        public static async Task<IDictionary<SeedFactorHash<long>, CellValueChange>> Compare(ISheet sheet,
                                                                                              DorriliaConnection connection,
                                                                                              INamedRangeRepository rangeRepo,
                                                                                              ICellRepository cellRepo,
                                                                                              IConnectedWorksheetRepository connectedWorksheetRepository,
                                                                                              CellFactory cellFactory,
                                                                                              CancellationToken cancellationToken,
                                                                                              IProgress<RefreshProgressState> reportProgress = null)
        {
            // Progress moves to ReadingCellData before any sheet or connection data is touched, so
            // a listener sees this stage even if a later step throws.
            reportProgress?.Report(RefreshProgressState.ReadingCellData);

            // Grab some data
            var changeReport = connection.GenerateChangeReport(false);

            // The selected row and column dimensions feed the member lookup below and the
            // QueryConnection update path.
            var selectedRowDimensions = GetSelected(connection.RowDimensions);
            var selectedColDimensions = GetSelected(connection.ColumnDimensions);

            // Both header metadata sets are read on every call, but only the non-QueryConnection
            // branch of the update step uses them.
            var rowHeadersMetadataNonCartesian = connection.GetRowHeadersMetaData();
            var colHeadersMetadataNonCartesian = connection.GetColumnHeadersMetaData();

            // Grab the cells from the designated ranges
            var possibleExcelMembers = GetExcelMetaData(selectedRowDimensions.Values, selectedColDimensions.Values, changeReport);

            // Both header ranges are read with the same possibleExcelMembers set, which comes from
            // the selected dimensions plus the change report. This lets column and row headers be
            // interpreted against one shared member set.
            var columnRange = await ReadMutableRangeFromExcel(sheet,
                                                              cellRepo,
                                                              rangeRepo,
                                                              cellFactory,
                                                              connection.GetColumnRangeName(),
                                                              possibleExcelMembers);

            var rowRange = await ReadMutableRangeFromExcel(sheet,
                                                           cellRepo,
                                                           rangeRepo,
                                                           cellFactory,
                                                           connection.GetRowRangeName(),
                                                           possibleExcelMembers);

            // Check for duplicates
            var headers = RemoveNullCells(columnRange.GetColumnEnumerable());

            // A header list with five entries but only four distinct ones under
            // DuplicateHeaderComparer gives 5 != 4 and throws. Columns are checked before rows, so
            // a sheet with duplicates on both axes reports the column axis.
            if (headers.Count() != headers.Distinct(new DuplicateHeaderComparer()).Count())
            {
                throw new DuplicateAxisInViewException(DimensionAxis.Column);
            }

            // Row headers are walked with GetRowEnumerable while column headers above used
            // GetColumnEnumerable, so each range is grouped along its own axis before the
            // duplicate test.
            headers = RemoveNullCells(rowRange.GetRowEnumerable());

            if (headers.Count() != headers.Distinct(new DuplicateHeaderComparer()).Count())
            {
                throw new DuplicateAxisInViewException(DimensionAxis.Row);
            }

            // Do the declared actions on the new ranges
            // Using ToList to force evaluation at this time
            var updateActions = connection is QueryConnection
                                    ? UpdateRangesFromConnection(selectedRowDimensions, selectedColDimensions, changeReport, rowRange, columnRange, null).ToList()
                                    : UpdateRangesFromConnection_NonCartesian(rowHeadersMetadataNonCartesian,
                                                                              colHeadersMetadataNonCartesian,
                                                                              changeReport,
                                                                              rowRange,
                                                                              columnRange).ToList();

            // The actions run only after both duplicate checks pass, so a rejected view leaves the
            // sheet unchanged. They are applied one at a time, in list order, to the same sheet.
            foreach (var updateAction in updateActions)
            {
                updateAction(sheet);
            }

            // This is read after the update actions have run, so the metadata reflects the headers
            // as they now stand on the sheet. Cells that are not DorriliaReferenceCell are dropped
            // by OfType2d.
            var excelRowDimensionMemberIDs = rowRange
                                             .GetRowEnumerable()
                                             .OfType2d<DorriliaReferenceCell>()
                                             .Select2d(cell => cell.MetaData);

            var excelColDimensionMemberIDs = columnRange
                                             .GetColumnEnumerable()
                                             .OfType2d<DorriliaReferenceCell>()
                                             .Select2d(cell => cell.MetaData);

            // Only page members flagged IsSelected take part in the grid shape; the trailing
            // Select is an identity projection.
            var pageDimensionIDs = connection.ActivePageMemberByDimID.Values
                                             .Where(x => x.IsSelected)
                                             .Select(x => x);

            // Neither alternative is built until the composite asks for it through its Lazy
            // wrapper. The hashed shape receives 0 for an axis when any dimension on that axis has
            // no selected member, and null otherwise. For example, column dimensions A with one
            // selected member and B with none give 0 for columns. The tree-map shape always
            // receives null for both, and it uses RemovedMetaData(long.MinValue) as its
            // placeholder.
            var excelIDsGridShape = new CompositeGridShape<IDimensionDataType>(new Lazy<IGridShape<IDimensionDataType>>(() =>
                                                                                                                             new HashedGridShape<IDimensionDataType>(excelRowDimensionMemberIDs,
                                                                                                                                                                    excelColDimensionMemberIDs,
                                                                                                                                                                    pageDimensionIDs,
                                                                                                                                                                    connection.ColumnDimensions.Any(c => !c.Value.Any(d => d.IsSelected)) ? 0 : default(int?),
                                                                                                                                                                    connection.RowDimensions.Any(r => !r.Value.Any(d => d.IsSelected)) ? 0 : default(int?))),
                                                                               new Lazy<IGridShape<IDimensionDataType>>(() => new TreeMapGridShape<IDimensionDataType>(excelRowDimensionMemberIDs,
                                                                                                                                                                       excelColDimensionMemberIDs,
                                                                                                                                                                       new RemovedMetaData(long.MinValue),
                                                                                                                                                                       pageDimensionIDs,
                                                                                                                                                                       default(int?),
                                                                                                                                                                       default(int?))));

            // The data area starts at the column-header range's X and the row-header range's Y.
            // For example, columnRange.X = 3 and rowRange.Y = 5 put the top-left data cell at (3,
            // 5). Its size comes from the grid shape's CellDataRectangle.
            var startingCell = new ImmutableVector(columnRange.X, rowRange.Y);
            var dataRange = new IndexedRange(sheet, new ImmutableRectangle(startingCell, excelIDsGridShape.CellDataRectangle.Size));

            // The range is filled with the sheet's current cells before the comparison, because
            // GetChanges reads values from this range.
            await PopulateSpecifiedRange(sheet,
                                         cellRepo,
                                         rangeRepo,
                                         cellFactory,
                                         dataRange);

            // Progress moves to BuildingWritables once the sheet side is ready and the stored
            // values are about to be looked up.
            reportProgress?.Report(RefreshProgressState.BuildingWritables);
            IWritableValues<(byte, object)> lastData = null;

            // FirstOrDefault over the key/value pairs yields a default pair with a null Value when
            // no entry matches connection.ID. A missing worksheet and a missing entry therefore
            // both reach the null check below.
            if (connectedWorksheetRepository.TryGetConnectedWorksheet(sheet.ID, out var connectedWorksheet))
            {
                lastData = connectedWorksheet.LardValues
                                             .FirstOrDefault(i => i.Key == connection.ID)
                                             .Value;
            }

            if (lastData is null)
            {
                throw new Exception("No Last Retrieved Data");
            }

            // Each absolute position is shifted into grid coordinates before lookup; for example,
            // (7, 9) minus startingCell (3, 5) gives (4, 4). Only IDs greater than zero are kept.
            // This drops the long.MinValue placeholder and any other non-positive ID, so they
            // never take part in the comparison.
            return GetChanges(position => excelIDsGridShape.GetMetaData(position - startingCell)
                                                           .Select(x => x.Item1)
                                                           .Where(i => i.ID > 0)
                                                           .ToArray(),
                              dataRange,
                              lastData.Data);
        }

        /// <summary>
        /// This is a thin wrapper around RangeValuesReader. getIdsFunc supplies the dimension data
        /// types for each position, and the result pairs each hashed key with the cell position and
        /// its typed value.
        /// </summary>
        public static IDictionary<SeedFactorHash<long>, (ImmutableVector, byte, object)> ReadCellDataFromSheet(Func<ImmutableVector, IDimensionDataType[]> getIdsFunc,
                                                                                                                IIndexedRange range)
        {
            var rangeValuesReader = new RangeValuesReader(getIdsFunc);

            return rangeValuesReader.ReadValues(range);
        }

        /// <summary>
        /// RangeValuesComparer does the diff. oldValues pairs each array of data IDs with a
        /// (valueType, value) tuple, and getDataTypesFunc turns sheet positions into data types so
        /// both sides can be matched.
        /// </summary>
        public static IDictionary<SeedFactorHash<long>, CellValueChange> GetChanges(Func<ImmutableVector, IDimensionDataType[]> getDataTypesFunc,
                                                                                    IIndexedRange range,
                                                                                    IEnumerable<(long[] dataIDs, (byte valueType, object value))> oldValues)
        {
            var rangeValuesComparer = new RangeValuesComparer(getDataTypesFunc);

            return rangeValuesComparer.GetChanges(range, oldValues);
        }

        /// <summary>
        /// Placeholder metadata is built from the expected IDs so reference cells in the named
        /// range can be parsed without real dimension metadata. The method returns the distinct
        /// values of the reference cells found. If two expected entries produce the same ID,
        /// ToDictionary throws.
        /// </summary>
        public static async Task<IEnumerable<long>> FindAllMetaDataIDsWithinSpecifiedRange(ISheet sheet,
                                                                                            ICellRepository cellRepo,
                                                                                            INamedRangeRepository rangeRepo,
                                                                                            CellFactory cellFactory,
                                                                                            string rangeName,
                                                                                            IEnumerable<(long, int?, long?)> expectedIDs)
        {
            var fakeMetaDatas = expectedIDs.Select(id => new ExpectedMetaData(id))
                                           .ToDictionary(x => x.ID, x => (IDimensionMetaData)x);

            // The custom parser stays registered only inside the using block and is disposed on
            // exit, including when the range is missing and an exception is thrown. Every parse
            // inside the block consults fakeMetaDatas.
            using (cellFactory.RegisterParser(
                new Try<ISheet, object, string, bool?, DorriliaReferenceCell>((ISheet s, object o, string arg3, bool? arg4, out DorriliaReferenceCell cell) =>
                {
                    return DorriliaReferenceCell.TryParse(s, o, arg3, fakeMetaDatas, out cell);
                })))

            {
                // The range is looked up by name on the sheet's FullName. A missing range throws
                // NamedRangeNotFoundException before any cells are read.
                var (exists, rect) = await rangeRepo.Read(rangeName, sheet.FullName);

                if (!exists)
                {
                    throw new NamedRangeNotFoundException(rangeName);
                }

                var range = new NamedMutableShapeRange(rangeName, sheet, rect);

                // Population happens while the placeholder parser is still registered, so
                // reference cells are recognised against the expected IDs.
                await cellRepo.PopulateMutableShapeRange<DorriliaReferenceCell>(range, rect.Size);

                // Columns are flattened into single cells and only reference cells are kept. The
                // values are de-duplicated and materialised with ToList inside the using block, so
                // no deferred query outlives the parser registration.
                return range.GetColumnEnumerable()
                            .SelectMany(x => (IEnumerable<PositionedCell>)x)
                            .OfType<DorriliaReferenceCell>()
                            .Select(x => x.Value)
                            .Distinct()
                            .ToList();
            }
        }

        /// <summary>
        /// Cancellation is checked before and after the fetch, and it returns without throwing.
        /// Supplied quatavioData skips the fetch: its pivotables are copied into a new list, while
        /// its metadata dictionary is used as given. The connection type then decides the path:
        /// QueryConnection takes the first overload, and anything else is cast to ViewConnection,
        /// so another type throws InvalidCastException.
        /// </summary>
        public static async Task SynchroniseConnectionWithQUATAVIO(DorriliaConnection connection,
                                                              IWorkspaceRepository workspaceRepo,
                                                              BoundModelRepository modelRepo,
                                                              BoundModuleRepository moduleRepository,
                                                              BoundDimensionRepository dimensionRepository,
                                                              BoundDimensionMemberRepository dimensionMemberRepository,
                                                              BoundLineItemRepository lineItemRepository,
                                                              BoundViewRepository viewRepository,
                                                              bool shouldSelectNewRowColumnMembers,
                                                              bool shouldSelectNewPageMembers,
                                                              CancellationToken cancellationToken,
                                                              (IList<IPivotable> Pivotables, IDictionary<IPivotable, IList<IDimensionMetaData>>)? quatavioData = null)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            var (modulesAndViews, metadata) = quatavioData == null
                                                  ? await GetPivotablesAndMetadata(connection,
                                                                                   workspaceRepo,
                                                                                   modelRepo,
                                                                                   moduleRepository,
                                                                                   dimensionRepository,
                                                                                   dimensionMemberRepository,
                                                                                   lineItemRepository,
                                                                                   cancellationToken)
                                                  : ((IList<IPivotable>, IDictionary<IPivotable, IList<IDimensionMetaData>>))
                                                    (quatavioData.Value.Pivotables.ToList(), quatavioData.Value.Item2);

            // GetPivotablesAndMetadata returns (null, null) only when cancellation has been
            // requested. This check therefore returns before those nulls reach either sync
            // overload.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            if (connection is QueryConnection connection1)
            {
                await SynchroniseConnectionWithDorrilia(connection1,
                                                       modulesAndViews,
                                                       metadata,
                                                       shouldSelectNewRowColumnMembers,
                                                       shouldSelectNewPageMembers,
                                                       cancellationToken);
            }
            else
            {
                await SynchroniseConnectionWithDorrilia((ViewConnection) connection,
                                                       viewRepository,
                                                       modulesAndViews,
                                                       metadata,
                                                       cancellationToken);
            }
        }

        /// <summary>
        /// All inputs are validated first, and then the steps run in order: refresh breadcrumb
        /// info, force a module metadata refresh, fetch the pivotables, fetch their metadata,
        /// request line item members for writable connections, and finally check the metadata. Any
        /// cancellation check that trips returns (null, null) instead of throwing.
        /// </summary>
        public static async Task<(IList<IPivotable> Pivotables, IDictionary<IPivotable, IList<IDimensionMetaData>> Metadata)> GetPivotablesAndMetadata(DorriliaConnection connection,
                                                                                                                                                        IWorkspaceRepository workspaceRepo,
                                                                                                                                                        BoundModelRepository modelRepo,
                                                                                                                                                        BoundModuleRepository moduleRepository,
                                                                                                                                                        BoundDimensionRepository dimensionRepository,
                                                                                                                                                        BoundDimensionMemberRepository dimensionMemberRepository,
                                                                                                                                                        BoundLineItemRepository lineItemRepository,
                                                                                                                                                        CancellationToken cancellationToken)
        {
            if (connection is null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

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

            if (moduleRepository is null)
            {
                throw new ArgumentNullException(nameof(moduleRepository));
            }

            if (dimensionRepository is null)
            {
                throw new ArgumentNullException(nameof(dimensionRepository));
            }

            // The breadcrumb info and the forced metadata refresh are awaited before any
            // pivotables are fetched, so the fetch works from refreshed module metadata.
            await UpdateFullBreadcrumbInfo(connection, workspaceRepo, modelRepo, moduleRepository, cancellationToken);

            await moduleRepository.ForceMetadataRefresh(cancellationToken);

            if (cancellationToken.IsCancellationRequested)
            {
                return (null, null);
            }

            var pivotables = await FetchModuleData(connection, dimensionRepository, cancellationToken);

            if (cancellationToken.IsCancellationRequested)
            {
                return (null, null);
            }

            // Metadata is fetched for the pivotables just returned, scoped to connection.ModuleID.
            var metadata = await FetchMetaData(dimensionMemberRepository, lineItemRepository, connection.ModuleID, pivotables);

            // Only writable connections request line item dimension members. The request runs
            // before the last cancellation check, so it can happen even when the method then
            // returns (null, null).
            if (connection.IsWritable)
            {
                RequestLineItemDimensionMembers(connection.WorkspaceID, connection.ModelID, connection.ModuleID, metadata);
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return (null, null);
            }

            // CheckMetaData runs only after every cancellation check has passed, just before the
            // result is returned.
            CheckMetaData(metadata);

            return (pivotables, metadata);
        }
    }
}
