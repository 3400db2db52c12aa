/*
 * Turns a query result into the sets of cell ranges that an Excel grid import or refresh needs,
 * and hands them to the Redux store. StartBlockProcessing loads missing connection metadata,
 * builds a ConnectionWorker and a per-cell CellProperty grid, then branches. A refresh reads the
 * labels and values already on the sheet, while a first import lays out the label blocks in new
 * arrays. Both paths end in ComputeRanges, which runs the RangesDetection passes on thread-pool
 * tasks in two waves and dispatches one QueryResultProcessingSuccess action carrying the resulting
 * BlockRanges. Callers block on every task, so each method returns only after its work has
 * finished or failed.
 */
using Dorrilia.Addins.Excel.Dorrilia;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Connection.Wizard.Filter;
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Import.Middlewares.GridMiddleware;
using Dorrilia.Addins.Excel.Import.States;
using Dorrilia.Addins.Excel.Import.Utils.Api;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Model;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Addins.Excel.Utils;
using Dorrilia.Redux;
using Dorrilia.Redux.DevTools;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges
{
    public static class RangeBlockProcessor
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Public and static, so a single list is shared process-wide by every caller that touches
        /// it.
        /// </summary>
        public static List<QueryResultProcessingSuccessAction> ProcessingResultCache = new List<QueryResultProcessingSuccessAction>();
        /// <summary>
        /// Runs synchronously on the calling thread, blocking while metadata loads and while
        /// ComputeRanges waits on its tasks; firstImport chooses between laying out a new grid and
        /// refreshing one already on the sheet.
        /// </summary>
        public static void StartBlockProcessing(Application xlApp, QueryDataSuccessAction action, IStore<AppState> store,
            CancellationToken token, bool firstImport)
        {
            // Suppresses Excel prompts and alerts so the sheet operations that follow do not stop
            // for user confirmation.
            xlApp.DisplayAlerts = false;
            DevMetricsHelper.DispatchStartMetricReport();
            var connection = store.GetState().Connection.GetSelectedConnection();
            // Metadata is reloaded when the connection has no row dimensions yet or its model is
            // missing from the cached Dorrilia state; ComputeRanges later iterates the
            // connection's row and column dimensions.
            if(connection.RowDimensions == null ||
                connection.RowDimensions.Any() == false ||
                store.GetState().Dorrilia.GetModel(connection.WorkspaceId, connection.ModelId) == null)
            {
                // Blocks on the async load; its boolean result is not read, so a failed load only
                // shows in the log and processing continues with the metadata the state already
                // holds.
                LazyLoadConnectionMetadata(connection, store).GetAwaiter().GetResult();                
            }
            // Moves the import workflow to the ProcessingResult step before any grid work begins.
            store.Dispatch(ImportActions.NextStepImport(ImportStep.ProcessingResult));
            DevMetricsHelper.DispatchStartMetric("IMPORT_DATA_BEGIN");
            // The ConnectionWorker exposes the sheet, label arrays, label combinations, label
            // sizes and new or deleted labels that every later step reads; firstImport is passed
            // through to it.
            var conWorker = ConnectionWorker.InitConnectionWorker(xlApp, store, firstImport, null);
            DevMetricsHelper.DispatchEndMetric("IMPORT_DATA_BEGIN");
            DevMetricsHelper.DispatchStartMetric("GET_API_CELLS_PROPERTY");
            // Maps the query result onto a CellProperty grid using the worker's layout; both
            // branches pass it on to range detection.
            var apiCellsProperty = PivotRangeMapper.GetApiCellsProperty(conWorker, action.QueryResult);
            DevMetricsHelper.DispatchEndMetric("GET_API_CELLS_PROPERTY");
     
            if (!firstImport)
            {
                ProcessUpdate(conWorker, apiCellsProperty, action, store, token);
            }
            else
            {
                ProcessFirstImport(conWorker, apiCellsProperty, action, store, token);
            }
        }

        /// <summary>
        /// Refreshes workspaces, models, modules, connection dimensions and members in that order,
        /// awaiting each so every step sees the state the previous one dispatched; returns true on
        /// success and false after logging any exception. Dispatches go through Store.Instance,
        /// while the module is read from the store argument.
        /// </summary>
        private static async Task<bool> LazyLoadConnectionMetadata(ConnectionModel connection, IStore<AppState> store)
        {
            try
            {
                // Each refresh takes its token from the wizard's CancelApiCallsTokenSrc at the
                // moment it is dispatched.
                await Store.Instance.Dispatch(DorriliaActions
                    .RefreshWorkspaces(Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc.Token));
                await Store.Instance.Dispatch(DorriliaActions
                    .RefreshModels(connection.WorkspaceId, Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc.Token));

                await Store.Instance.Dispatch(DorriliaActions
                    .RefreshModules(connection.WorkspaceId, connection.ModelId,
                        Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc.Token));

                // Read only after RefreshModules has completed, so the module and its line items
                // come from the refreshed list; RefreshConnectionDimensions receives this module.
                var module = store
                    .GetState().Dorrilia.GetModuleWithLineItems(connection.ModelId, connection.ModuleId);
                await Store.Instance.Dispatch(DorriliaActions
                    .RefreshConnectionDimensions(connection, module));

                // Members are refreshed last, after the connection's dimensions have been updated.
                await Store.Instance.Dispatch(FilterActions.RefreshConnectionMembers(connection));
                return true;
            }
            catch (Exception e)
            {
                Log.Error("Refreshing connection metadata has failed", e);            
            }
            return false;
        }
        /// <summary>
        /// Launch the multithread computation in aim to provide the array and formulas
        /// that will be pushed to excel in the final state. It estimate that current display cache state was not impacted
        /// and so ranges state are still correct (rows and columns count).
        /// Only the values are computed.
        /// </summary>
        /// <param name="conWorker"></param>
        /// <param name="apiCellsProperty"></param>
        /// <param name="action"></param>
        /// <param name="store"></param>
        /// <param name="token"></param>
        public static void ProcessUpdate(ConnectionWorker conWorker, CellProperty[,] apiCellsProperty,
            QueryDataSuccessAction action, IStore<AppState> store, CancellationToken token)
        {
            // On a refresh, labels that appeared since the last import are inserted into the sheet
            // first, so the GridWorker built below reads a grid that already contains them.
            if (conWorker.NewRowLabels != null && conWorker.NewRowLabels.Any() ||
                conWorker.NewColumnLabels != null && conWorker.NewColumnLabels.Any())
            {
                var app = (Application)ExcelDnaUtil.Application;
                var grid = conWorker.Sheet;
                ConnectionInsertedRowLabels.InsertRowLabels(app, conWorker.NewRowLabels, store);
                ConnectionInsertedColumnLabels.InsertColumnLabels(app, conWorker.NewColumnLabels, store);
            }

            var worksheet = conWorker.Sheet;

            // Built from the sheet as it stands now, after any insertions; it supplies the label
            // ranges, their stored values and the label sizes used below.
            var gridWorker = GridWorker.InitGridWorker(worksheet);

            var rowsToBeDeleted = new List<RangeProperty>();
            // One less than the first row of the column labels, stored on the worker as its row
            // offset; column labels starting on row 3 give 2.
            var valuesOffSetRow = gridWorker.ColumnLabelRange.Row - 1;
            conWorker.RowOffset = valuesOffSetRow;

            // Deletion ranges are computed only when labels were removed; otherwise the empty
            // lists are passed on unchanged.
            if (conWorker.DeletedRowLabels.Any())
            {
                rowsToBeDeleted = ComputeDeletedRowRanges(
                    conWorker, gridWorker, token, conWorker.RowLabelCombinations, store);
            }
            var columnsToBeDeleted = new List<RangeProperty>();
            if (conWorker.DeletedColumnLabels.Any())
            {
                columnsToBeDeleted = ComputeDeletedColumnRanges(conWorker, gridWorker, token, conWorker.ColumnLabelCombinations, store);
            }

          

            var columnLabelRange = gridWorker.ColumnLabelRange;
            var columnLabelFirstColumn = columnLabelRange.Column;
            var columnLabelFirstRow = columnLabelRange.Row;
            var columnLabelColumnWidth = gridWorker.RowColumnLabelSizes.ColumnWidth;

            var rowLabelRange = gridWorker.RowLabelRange;
            var rowLabelFirstColumn = rowLabelRange.Column;
            var rowLabelFirstRow = rowLabelRange.Row;
            var rowLabelRowHeight = gridWorker.RowColumnLabelSizes.RowHeight;

            // The values range runs from the row labels' first column to the column labels' last
            // column, and from the column labels' first row to the row labels' last row, so it
            // covers both label blocks and the data. Example: row labels at column 2 row 5 with
            // height 10 and column labels at column 4 row 2 with width 3 give a range at column 2
            // row 2 that is 5 columns wide (4+3-2) and 13 rows high (5+10-2).
            var valuesFirstColumn = rowLabelFirstColumn;
            var valuesFirstRow = columnLabelFirstRow;
            var valuesColumnWidth = columnLabelFirstColumn + columnLabelColumnWidth - rowLabelFirstColumn;
            var valuesRowHeight = rowLabelFirstRow + rowLabelRowHeight - columnLabelFirstRow;

            var valuesRange = SheetManager.GetRange(worksheet, valuesFirstColumn, valuesFirstRow, valuesColumnWidth, valuesRowHeight);

            // Value2 of a multi-cell range is a 1-based two-dimensional array, which the offsets
            // below assume.
            var visibleValues = (object[,])valuesRange.Value2;

            // Row labels start rowOffset rows into the 1-based array: with row labels on row 5 and
            // column labels on row 2, 5-2+1 = 4, and array row 4 is sheet row 5. Both column
            // offsets are measured against the worker's ColumnOffset.
            var rowOffset = rowLabelFirstRow - columnLabelFirstRow + 1;
            var colOffset = rowLabelFirstColumn - conWorker.ColumnOffset;
            var colOffset2 = columnLabelFirstColumn - conWorker.ColumnOffset;

            // Overwrites the header areas of visibleValues with the worker's stored label arrays
            // in place of the cells' current values; column labels go into array row 1 because the
            // range starts on their first row.
            PutFormulasIntoGridValues(gridWorker.RowLabelRangeValue, visibleValues, rowOffset, colOffset);
            PutFormulasIntoGridValues(gridWorker.ColumnLabelRangeValue, visibleValues, 1, colOffset2);
            DevMetricsHelper.DispatchStartMetric("RETRIEVE_CLIPBOARD");
            object[,] visibleFormulas = null;
            var displayFormula = conWorker.Connection.DisplayState?.Formula;
            // Formulas are read only when the connection's display state asks for them; otherwise
            // visibleFormulas stays null, as it always is on a first import.
            if (displayFormula == true)
            {
                var wrapper = new XmlSpreadsheetWrapper(valuesRange);
                visibleFormulas = wrapper.Formulas;
            }
            DevMetricsHelper.DispatchEndMetric("RETRIEVE_CLIPBOARD");
            // A refresh passes a new empty conflict list, which ComputeRanges hands to
            // GetValueRanges and then to BlockRanges.
            ComputeRanges(conWorker, gridWorker, gridWorker.RowLabelRangeValue, gridWorker.ColumnLabelRangeValue, visibleValues, visibleFormulas,
                apiCellsProperty, new List<RangeProperty>(), rowsToBeDeleted, columnsToBeDeleted, action, store, token, false);
        }

        /// <summary>
        /// Copies a 1-based header array into gridValues, shifting each cell so header cell [i+1,
        /// j+1] lands at [i+rowOffset, j+colOffset]; with rowOffset 4 and colOffset 1, header cell
        /// [1,1] goes to [4,1]. The header must fit inside gridValues at those offsets, or the
        /// indexer throws IndexOutOfRangeException.
        /// </summary>
        private static void PutFormulasIntoGridValues(object[,] headerChooseFormulas, object[,] gridValues, int rowOffset, int colOffset)
        {
            var rowCount = headerChooseFormulas.GetLength(0);
            var colCount = headerChooseFormulas.GetLength(1);
            for (var i = 0; i < rowCount; i++)
            {
                for (var j = 0; j < colCount; j++)
                {
                    gridValues[i + rowOffset, j + colOffset] = headerChooseFormulas[i + 1, j + 1];
                }
            }
        }

        /// <summary>
        /// Launch the multithread computation in aim to provide the array and formulas
        /// that will be pushed to excel in the final state. It estimates that we must boot the ranges properties.
        /// Only the values are computed.
        /// </summary>
        /// <param name="conWorker"></param>
        /// <param name="apiCellsProperty"></param>
        /// <param name="action"></param>
        /// <param name="store"></param>
        /// <param name="token"></param>
        public static void ProcessFirstImport(ConnectionWorker conWorker, CellProperty[,] apiCellsProperty,
            QueryDataSuccessAction action, IStore<AppState> store, CancellationToken token)
        {
            // Marks the action as a first import before it travels on inside the success action.
            action.FirstImport = true;
            // RowWidth and RowHeight size the row label block and ColumnWidth and ColumnHeight the
            // column label block; the combined grid's height is the sum of both heights and its
            // width the sum of both widths.
            var tRowColumnLabelSizes = conWorker.RowColumnLabelSizes;
            var valuesHeight = tRowColumnLabelSizes.RowHeight;
            var valuesWidth = tRowColumnLabelSizes.RowWidth;
            var rowLabels = conWorker.RowLabels;
            var labelsHeight = tRowColumnLabelSizes.ColumnHeight;
            var labelsWidth = tRowColumnLabelSizes.ColumnWidth;
            var columnLabels = conWorker.ColumnLabels;
          
            // Example: row labels 3 wide and 10 high with column labels 4 wide and 2 high give a
            // 12 by 7 grid; the row labels fill rows 3 to 12 of columns 1 to 3, the column labels
            // fill rows 1 to 2 of columns 4 to 7, and the calls below leave the corner and the
            // data area unfilled.
            var cellsProperty = RangeHelper.GetNzbArray(new object[valuesHeight + labelsHeight, labelsWidth + valuesWidth]);
            var conflictRanges = new List<RangeProperty>();
            var rowLabelsRangeValue = RangeHelper.GetNzbArray(new object[valuesHeight, valuesWidth]);
            var columnLabelsRangeValue = RangeHelper.GetNzbArray(new object[labelsHeight, labelsWidth]);
            var rowLabelsOffSetTop = labelsHeight + 1;
            const int rowLabelsOffSetLeft = 1;
            const int valuesOffSetTop = 1;
            var valuesOffSetLeft = valuesWidth + 1;
            // In these calls the fourth and fifth arguments act as the last column and last row of
            // the block, which is why the combined-grid calls add the offsets in.
            SheetManager.FillValuesWithCellsProperty(rowLabelsRangeValue, 1, 1, valuesWidth, valuesHeight, rowLabels, false);
            SheetManager.FillValuesWithCellsProperty(columnLabelsRangeValue, 1, 1, labelsWidth, labelsHeight, columnLabels, false);
            SheetManager.FillValuesWithCellsProperty(cellsProperty, rowLabelsOffSetLeft, rowLabelsOffSetTop, valuesWidth, valuesHeight + labelsHeight, rowLabels, false);
            SheetManager.FillValuesWithCellsProperty(cellsProperty, valuesOffSetLeft, valuesOffSetTop, labelsWidth + valuesWidth, labelsHeight, columnLabels, false);
            // No GridWorker or formulas exist yet on a first import, and one empty list serves as
            // the conflict list and both deletion lists.
            ComputeRanges(conWorker, null, rowLabelsRangeValue, columnLabelsRangeValue, cellsProperty, null,
                apiCellsProperty, conflictRanges, conflictRanges, conflictRanges,
                action, store, token, true);
        }

        /// <summary>
        /// Runs detection in two waves: label, indentation, aggregate and line item style ranges
        /// first, then value, writable and format ranges. Every task receives the same token, and
        /// the ranges are only dispatched once both waves have completed.
        /// </summary>
        public static void ComputeRanges(ConnectionWorker cw, GridWorker gridWorker,
                                 object[,] rowLabelRangeValue, object[,] columnLabelRangeValue,
                                 object[,] valuesRangeValue, object[,] visibleFormulas,
                                 CellProperty[,] apiCellsProperty,
                                 List<RangeProperty> conflictRanges,
                                 List<RangeProperty> rowsToBeDeleted,
                                 List<RangeProperty> columnsToBeDeleted, QueryDataSuccessAction action,
                                 IStore<AppState> store, CancellationToken token, bool firstImport)
        {
            var rowLabelWidth = cw.RowColumnLabelSizes.RowWidth;
            var rowLabels = cw.RowLabels;
            var rowLabelCombinations = cw.RowLabelCombinations;
            var columnLabelCombinations = cw.ColumnLabelCombinations;
            var columnLabelHeight = cw.RowColumnLabelSizes.ColumnHeight;
            var columnLabels = cw.ColumnLabels;
            var lineItems = cw.LineItems;
            var rowDimensions = cw.Connection.RowDimensions;
            var columnDimensions = cw.Connection.ColumnDimensions;
            // Created per call and shared by the value, writable and format tasks that run at the
            // same time, hence ConcurrentDictionary; keyed by label combination with an int per
            // key.
            var rowIndexesCache = new ConcurrentDictionary<MemberHashedValuesEnumerable, int>();
            var columnIndexesCache = new ConcurrentDictionary<MemberHashedValuesEnumerable, int>();

            try
            {
                var rowLabelRangesTask = GetRowLabelRangesTask(rowLabelRangeValue, token, rowLabelCombinations, rowLabelWidth, rowLabels);

                var labelDimensionIndentsTasks = GetLabelsDimensionIndentsTasks(
                    rowLabelRangeValue, token, rowDimensions, rowLabelCombinations,
                    rowLabelWidth, firstImport);

                var rowLabelDimensionAggregateTask = GetRowLabelsDimensionAggregateTasks(
                    rowLabelRangeValue, token, rowDimensions, rowLabelCombinations,
                    rowLabelWidth, firstImport);

                var columnLabelDimensionAggregateTask = GetColumnLabelsDimensionAggregateTasks(columnLabelRangeValue, token, 
                    columnDimensions, columnLabelCombinations, columnLabelHeight, firstImport);

                var columnLabelRangesTask = GetColumnLabelRangesTask(
                    columnLabelRangeValue, token, columnLabelCombinations, columnLabelHeight, columnLabels);

                var lineItemStyleRangesTask = GetLineItemStyleRangesTask(cw, rowLabelRangeValue, columnLabelRangeValue, token, rowLabelCombinations, rowLabelWidth, lineItems, columnLabelCombinations, columnLabelHeight);
                var loadAndRunTasks = new List<Task> {
                    columnLabelRangesTask,
                    rowLabelRangesTask,
                    lineItemStyleRangesTask,
                    rowLabelDimensionAggregateTask,
                    columnLabelDimensionAggregateTask
                };
                loadAndRunTasks.AddRange(labelDimensionIndentsTasks);
                // The second wave starts only after every first-wave task has finished; if any
                // failed or was cancelled, WaitAll throws AggregateException and no success action
                // is dispatched.
                Task.WaitAll(loadAndRunTasks.ToArray()); 
                var valueRangesTask = GetValueRangesTask(valuesRangeValue, visibleFormulas, apiCellsProperty, conflictRanges, token,
                    rowLabelCombinations, rowLabelWidth, columnLabelCombinations, columnLabelHeight, rowIndexesCache, columnIndexesCache);
                var writableRangesTask = GetWritableRangesTask(valuesRangeValue, apiCellsProperty, token, 
                    rowLabelCombinations, rowLabelWidth, columnLabelCombinations, columnLabelHeight, rowIndexesCache, columnIndexesCache);

                var formatRangesTask = GetFormatRangesTask(cw, valuesRangeValue, apiCellsProperty, token, firstImport, rowLabelCombinations, rowLabelWidth, columnLabelCombinations, columnLabelHeight, rowIndexesCache, columnIndexesCache);

                // Blocks until all three finish, so every Result read below returns without
                // further waiting.
                Task.WaitAll(valueRangesTask, writableRangesTask, formatRangesTask);  
                var rowIndentationRanges = new List<RangeProperty>();
                // Indent tasks are held as plain Task, so each is cast back to its result type;
                // their ranges are merged into one list in row dimension order.
                foreach (var task in labelDimensionIndentsTasks)
                {
                    var indentRow = ((Task<List<RangeProperty>>)task).Result;
                    rowIndentationRanges.AddRange(indentRow);
                }
                var cellRange = new BlockRanges(rowLabelRangesTask.Result, rowIndentationRanges, rowLabelDimensionAggregateTask.Result,
                    columnLabelDimensionAggregateTask.Result, columnLabelRangesTask.Result,
                    valueRangesTask.Result, writableRangesTask.Result, formatRangesTask.Result,
                    conflictRanges, lineItemStyleRangesTask.Result);

                // The query context is read from the import state at dispatch time and travels
                // with the ranges, the CellProperty grid and the deletion lists in a single
                // success action.
                var queryContext = QueryContext.GetQueryContext(store.GetState().Import);
                var successAction = QueryResultProcessingActions.QueryResultProcessingSuccess(action, queryContext, apiCellsProperty, cellRange, rowsToBeDeleted, columnsToBeDeleted);

                store.Dispatch(successAction);
            }
            finally
            {
                // Runs whether processing succeeded or threw, closing the metric report in both
                // cases; any exception still propagates to the caller.
                store.Dispatch(new ReportMetricActionReportEnd());
            }
        }

        /// <summary>
        /// Runs conflict detection on a thread-pool task and blocks for it. On AggregateException,
        /// from a failure or cancellation, it closes the metric report and returns an empty list;
        /// the end metric is dispatched only on success.
        /// </summary>
        public static List<RangeProperty> ComputeConflictRanges(ConnectionWorker conWorker, CancellationToken token,
            object[,] visibleValues, CellProperty[,] apiCellsProperty,
            IList<MemberHashedValuesEnumerable> rowLabelCombinations, IList<MemberHashedValuesEnumerable> columnLabelCombinations, int rowLabelWidth,
            int columnLabelHeight, IStore<AppState> store)
        {
            var conflictRanges = new List<RangeProperty>();
            DevMetricsHelper.DispatchStartMetric("GET_CONFLICT_RANGES");

            var conflictRangesTask = Task.Run(() => RangesDetection.GetConflictRanges(visibleValues,
                rowLabelCombinations, rowLabelWidth, columnLabelCombinations, columnLabelHeight,
                conWorker, apiCellsProperty,
                token), token);
            try
            {
                Task.WaitAll(conflictRangesTask);
                conflictRanges = conflictRangesTask.Result;
                DevMetricsHelper.DispatchEndMetric("GET_CONFLICT_RANGES");
            }
            catch (AggregateException)
            {
                store.Dispatch(new ReportMetricActionReportEnd());
            }
            return conflictRanges;
        }

        /// <summary>
        /// Blocks on a thread-pool task that asks RangesDetection for the ranges of the deleted row
        /// labels, using the GridWorker's stored row label values; any AggregateException,
        /// cancellation included, yields an empty list instead.
        /// </summary>
        public static List<RangeProperty> ComputeDeletedRowRanges(ConnectionWorker conWorker, GridWorker gridWorker, CancellationToken token, IList<MemberHashedValuesEnumerable> rowLabelCombinations, IStore<AppState> store)
        {
            try
            {
                var rowToBeDeletedRangesTask = Task.Run(() => RangesDetection.GetRowToBeDeletedRanges(gridWorker.RowLabelRangeValue, rowLabelCombinations, conWorker.DeletedRowLabels, token), token);
                rowToBeDeletedRangesTask.Wait();
                return rowToBeDeletedRangesTask.Result;
            }
            catch (AggregateException)
            {

            }
            return new List<RangeProperty>();
        }
        /// <summary>
        /// Column counterpart of ComputeDeletedRowRanges, with the same empty-list result on
        /// AggregateException.
        /// </summary>
        public static List<RangeProperty> ComputeDeletedColumnRanges(ConnectionWorker conWorker, GridWorker gridWorker, CancellationToken token, IList<MemberHashedValuesEnumerable> columnLabelCombinations, IStore<AppState> store)
        {
            try
            {
                var columnToBeDeletedRangestask = Task.Run(() => RangesDetection.GetColumnToBeDeletedRanges(gridWorker.ColumnLabelRangeValue,
                    columnLabelCombinations, conWorker.DeletedColumnLabels, token), token);
                columnToBeDeletedRangestask.Wait();
                return columnToBeDeletedRangestask.Result;
            }
            catch (AggregateException)
            {

            }
            return new List<RangeProperty>();
        }

        /// <summary>
        /// With format display on during a refresh, format ranges are computed from the new row and
        /// column labels when there are any, and the result is empty when there are none. In every
        /// other case, including a first import or a null display state, GetFormatRanges runs with
        /// empty new-label lists.
        /// </summary>
        private static Task<List<RangeProperty>> GetFormatRangesTask(ConnectionWorker cw, object[,] valuesRangeValue, CellProperty[,] apiCellsProperty, CancellationToken token, bool firstImport, IList<MemberHashedValuesEnumerable> rowLabelCombinations, int rowLabelWidth, IList<MemberHashedValuesEnumerable> columnLabelCombinations, int columnLabelHeight, ConcurrentDictionary<MemberHashedValuesEnumerable, int> rowIndexesCache, ConcurrentDictionary<MemberHashedValuesEnumerable, int> columnIndexesCache)
        {
            return Task.Run( () =>
            {
                var displayFormat = cw.Connection.DisplayState?.Format;
                if (displayFormat == true && !firstImport)
                {
                    if (cw.NewRowLabels != null && cw.NewRowLabels.Any() || cw.NewColumnLabels != null && cw.NewColumnLabels.Any())
                    {
                        return RangesDetection.GetFormatRanges(valuesRangeValue, rowLabelCombinations, cw.NewRowLabels,
                                        rowLabelWidth,
                                        columnLabelCombinations, cw.NewColumnLabels, columnLabelHeight, apiCellsProperty, rowIndexesCache: rowIndexesCache, columnIndexesCache: columnIndexesCache, token);
                    }
                    return new List<RangeProperty>();
                }
            
                return RangesDetection.GetFormatRanges(valuesRangeValue, rowLabelCombinations, new List<MemberHashedValuesEnumerable>(),
                                    rowLabelWidth,
                                    columnLabelCombinations, new List<MemberHashedValuesEnumerable>(), columnLabelHeight, apiCellsProperty, rowIndexesCache: rowIndexesCache, columnIndexesCache: columnIndexesCache, token);
            
            }, token);
        }

        /// <summary>
        /// Shares the index caches with the value and format tasks running at the same time.
        /// </summary>
        private static Task<List<RangeProperty>> GetWritableRangesTask(object[,] valuesRangeValue, CellProperty[,] apiCellsProperty, CancellationToken token, IList<MemberHashedValuesEnumerable> rowLabelCombinations, int rowLabelWidth, IList<MemberHashedValuesEnumerable> columnLabelCombinations, int columnLabelHeight, ConcurrentDictionary<MemberHashedValuesEnumerable, int> rowIndexesCache, ConcurrentDictionary<MemberHashedValuesEnumerable, int> columnIndexesCache)
        {
            return Task.Run(() =>
                RangesDetection.GetWritableRanges(valuesRangeValue, rowLabelCombinations,
                    rowLabelWidth, columnLabelCombinations, columnLabelHeight, apiCellsProperty, rowIndexesCache: rowIndexesCache, columnIndexesCache: columnIndexesCache, token), token);
        }

        /// <summary>
        /// conflictRanges goes to GetValueRanges as its last argument; visibleFormulas is null
        /// unless formulas were read on a refresh.
        /// </summary>
        private static Task<List<RangeProperty>> GetValueRangesTask(object[,] valuesRangeValue, object[,] visibleFormulas, CellProperty[,] apiCellsProperty, List<RangeProperty> conflictRanges, CancellationToken token, IList<MemberHashedValuesEnumerable> rowLabelCombinations, int rowLabelWidth, IList<MemberHashedValuesEnumerable> columnLabelCombinations, int columnLabelHeight, ConcurrentDictionary<MemberHashedValuesEnumerable, int> rowIndexesCache, ConcurrentDictionary<MemberHashedValuesEnumerable, int> columnIndexesCache)
        {
            return Task.Run(() => RangesDetection.GetValueRanges(
                valuesRangeValue, visibleFormulas,
                rowLabelCombinations, rowLabelWidth, columnLabelCombinations,
                columnLabelHeight, apiCellsProperty, rowIndexesCache: rowIndexesCache, columnIndexesCache: columnIndexesCache, token, conflictRanges), token);
        }
        /// <summary>
        /// Starts one indentation task per row dimension other than LINEITEM. dstDimIdx copies the
        /// loop variable because a for loop shares one variable across iterations, so lambdas
        /// capturing dimIdx would all see its final value. Task.Run gets the wizard's API-call
        /// cancellation token while the work itself receives the token argument; the tasks are
        /// returned as plain Task so the caller can add them to its wait list.
        /// </summary>
        private static List<Task> GetLabelsDimensionIndentsTasks(object[,] rowLabelRangeValue, CancellationToken token, List<Quatavio.Service.Client.BModel.Dimension> rowDimensions, IList<MemberHashedValuesEnumerable> rowLabelCombinations, int rowLabelWidth, bool firstImport)
        {
            var dimensionIndentsTasks = new List<Task>();
            for (var dimIdx = 0; dimIdx < rowDimensions.Count; dimIdx++)
            {
                if (rowDimensions[dimIdx].Type.Equals("LINEITEM"))
                {
                    continue;
                }
                var dstDimIdx = dimIdx;
                var rowDimensionHierachyIndentRanges = Task.Run(() => RangesDetection.GetRowDimensionHierachyIndentRanges(rowLabelRangeValue,
                    rowLabelCombinations, rowLabelWidth, dstDimIdx, token), Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc.Token);
                dimensionIndentsTasks.Add(rowDimensionHierachyIndentRanges);
            }
            return dimensionIndentsTasks;
        }
        /// <summary>
        /// Only the last row dimension can yield a task: the loop skips LINEITEM and returns when
        /// it reaches the final index. Example: dimensions [Region, Product] give a task for index
        /// 1, while [Region, LINEITEM] give an already completed task with an empty list, as does
        /// an empty dimension list.
        /// </summary>
        private static Task<List<RangeProperty>> GetRowLabelsDimensionAggregateTasks(object[,] rowLabelRangeValue, CancellationToken token, List<Quatavio.Service.Client.BModel.Dimension> rowDimensions, IList<MemberHashedValuesEnumerable> rowLabelCombinations, int rowLabelWidth, bool firstImport)
        {
            for (var dimIdx = 0; dimIdx < rowDimensions.Count; dimIdx++)
            {
                if (rowDimensions[dimIdx].Type.Equals("LINEITEM"))
                {
                    continue;
                }
                var dstDimIdx = dimIdx;
                if (dstDimIdx == rowDimensions.Count - 1)
                {
                    return Task.Run(() => RangesDetection.GetRowDimensionAggregateRanges(rowLabelRangeValue,
                        rowLabelCombinations, rowLabelWidth, dstDimIdx, token), Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc.Token);
                }
            }
           return Task.FromResult(new List<RangeProperty>());
           
        }

        /// <summary>
        /// Same rule as the row version, applied to column dimensions, except that Task.Run is
        /// given no cancellation token.
        /// </summary>
        private static Task<List<RangeProperty>> GetColumnLabelsDimensionAggregateTasks(object[,] columnLabelRangeValue, CancellationToken token, List<Quatavio.Service.Client.BModel.Dimension> columnDimensions, IList<MemberHashedValuesEnumerable> columnLabelCombinations, int columnLabelHeight, bool firstImport)
        {
            for (var dimIdx = 0; dimIdx < columnDimensions.Count; dimIdx++)
            {
                if (columnDimensions[dimIdx].Type.Equals("LINEITEM"))
                {
                    continue;
                }
                var dstDimIdx = dimIdx;
                if (dstDimIdx == columnDimensions.Count - 1)
                {
                    return Task.Run(() => RangesDetection.GetColumnDimensionAggregateRanges(columnLabelRangeValue,
                        columnLabelCombinations, columnLabelHeight, dstDimIdx, token));
                }
            }

            return Task.FromResult(new List<RangeProperty>());
        }
        /// <summary>
        /// A line item dimension on rows takes precedence: column line item styles are computed
        /// only when the row index is negative, and an empty list results when both indexes are
        /// negative.
        /// </summary>
        private static Task<List<RangeProperty>> GetLineItemStyleRangesTask(ConnectionWorker cw, object[,] rowLabelRangeValue, object[,] columnLabelRangeValue, CancellationToken token, IList<MemberHashedValuesEnumerable> rowLabelCombinations, int rowLabelWidth, List<Quatavio.Service.Client.BModel.LineItem> lineItems, IList<MemberHashedValuesEnumerable> columnLabelCombinations, int columnLabelHeight)
        {
            return Task.Run(() =>
            {
                return cw.LineItemDimInRowIdx >= 0 ? RangesDetection.GetRowLineItemStyleRanges(rowLabelRangeValue, rowLabelCombinations, rowLabelWidth, lineItems, cw.LineItemDimInRowIdx, token): cw.LineItemDimInColumnIdx >= 0 ? RangesDetection.GetColumnLineItemStyleRanges(columnLabelRangeValue, columnLabelCombinations, columnLabelHeight, lineItems, cw.LineItemDimInColumnIdx, token) : new List<RangeProperty>();
            }, token);
        }

        /// <summary>
        /// Column label range detection, run on a thread-pool task with the shared token.
        /// </summary>
        private static Task<List<RangeProperty>> GetColumnLabelRangesTask(object[,] columnLabelRangeValue, CancellationToken token, IList<MemberHashedValuesEnumerable> columnLabelCombinations, int columnLabelHeight, CellProperty[,] columnLabels)
        {
            return Task.Run(() =>
            {
                return RangesDetection.GetColumnLabelsRanges(columnLabelRangeValue,
                    columnLabelCombinations,
                    columnLabelHeight,
                    columnLabels, token);
               
               
            }, token);
        }

        /// <summary>
        /// Row label range detection, run on a thread-pool task with the shared token.
        /// </summary>
        private static Task<List<RangeProperty>> GetRowLabelRangesTask(object[,] rowLabelRangeValue, CancellationToken token, IList<MemberHashedValuesEnumerable> rowLabelCombinations, int rowLabelWidth, CellProperty[,] rowLabels)
        {
            return Task.Run(() => RangesDetection.GetRowLabelsRanges(rowLabelRangeValue,
                rowLabelCombinations,
                rowLabelWidth,
                rowLabels, token), token);
        }
    }
}
