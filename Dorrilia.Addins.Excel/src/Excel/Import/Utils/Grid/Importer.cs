/*
 * Places query results on an Excel worksheet and tracks which connection owns each sheet.
 * CreateOrUpdateSheets picks the target sheet: the active sheet if it has no connection, else the
 * sheet already bound to the connection, else a new sheet. It then records the sheet name on the
 * matching connection in store state. FillGrid, called with that sheet, runs the writes in order:
 * labels, aggregate and line-item styles, values and conflicts, listeners, re-import deletions,
 * nested headers and borders. The static Sheets list is shared by every call, and ModifyListCell
 * writes one value into the cell held in UI selection state.
 */
using System.Collections.Generic;
using Dorrilia.Addins.Excel.Connection.Actions;
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Import.Conflict;
using Dorrilia.Addins.Excel.Import.Utils.Api;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Listeners;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using Dorrilia.Addins.Excel.TaskPane.ListCell.State;
using Dorrilia.Addins.Excel.Utils;
using Dorrilia.Redux;
using Dorrilia.Redux.DevTools;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid
{
    using System.Linq;
    using Connection.States;
    using Microsoft.Office.Interop.Excel;
    using States;
    using Excel.States;

    public static class Importer
    {
        /// <summary>
        /// FillGrid appends the filled sheet on every call without checking for duplicates, so each
        /// re-import adds the same sheet again.
        /// </summary>
        public static List<Worksheet> Sheets = new List<Worksheet>();

        public static Worksheet CreateOrUpdateSheets(Application xlApp, QueryDataSuccessAction action, IStore<AppState> store)
        {
            Workbook activeWorkbook = xlApp.ActiveWorkbook;
            dynamic activeSheet = xlApp.ActiveSheet;
            Worksheet targetSheet;
            if (SheetManager.IsActiveSheetFreeOfConnection(activeSheet))
            {
                targetSheet = activeSheet;
                targetSheet.Name = action.SheetName;
            }
            else
            {
                targetSheet = SheetManager.FindSheetByConnection(xlApp, action.Connection);
                if (targetSheet == null)
                {
                    targetSheet = SheetManager.CreateSheet(activeWorkbook);
                    targetSheet.Name = action.SheetName;
                }
            }
            SetCommonWorksheetProperties(targetSheet, action, store);
            // Runs after the store update, so the connection already lists this sheet name when
            // the activate handler is invoked.
            SheetListener.ApplicationOnSheetActivate(targetSheet);
            return targetSheet;
        }

        /// <summary>
        /// Changes only store state, not the worksheet, and edits the connection's Sheets list in
        /// place. The connection must already be in state: with no match, FirstOrDefault yields
        /// null and the Sheets access throws NullReferenceException.
        /// </summary>
        private static void SetCommonWorksheetProperties(Worksheet targetSheet, QueryDataSuccessAction action, IStore<AppState> store)
        {
            string sheetName = action.SheetName;
            string connectionId = action.Connection.Id;
            var firstOrDefault = store.GetState().Connection.Connections.FirstOrDefault(
                delegate(ConnectionModel x) { return object.Equals(x.Id, connectionId); });
            if (firstOrDefault.Sheets == null) {
                firstOrDefault.Sheets = new List<string>();
            }

            // List.Contains compares names case-sensitively, so "Sales" and "sales" would both be
            // stored.
            if (!firstOrDefault.Sheets.Contains(sheetName)) {
                firstOrDefault.Sheets.Add(sheetName);
            }
        }

        /// <summary>
        /// Fills the sheet in a fixed order: header labels, label ranges, header gaps, aggregate
        /// and line-item styles, values, conflicts and listeners. Then come deletions, the grid
        /// re-read and borders. The start and end report-metric dispatches bracket the whole run.
        /// </summary>
        public static void FillGrid(Application xlApp, Worksheet targetSheet, QueryResultProcessingSuccessAction action,
            IStore<AppState> store)
        {
            Store.Instance.Dispatch(new ReportMetricActionReportStart());

            var isFirstImport = action.QueryDataSuccessAction.FirstImport;
            var connectionWorker = ConnectionWorker.InitConnectionWorker(xlApp, store, isFirstImport, targetSheet);
            // All later writes go to the worker's sheet rather than directly to targetSheet.
            Worksheet currentSheet = connectionWorker.Sheet;

            SheetManager.UpdateDates(currentSheet);

            BlockRanges blocks = action.Blocks;
            var rowLabelsRange = blocks.RowLabels;
            var rowLabelsIndentedRange = blocks.RowLabelsIndented;
            var rowLabelsAggregateRange = blocks.RowLabelsAggregate;
            var columnLabelsRange = blocks.ColumnLabels;
            var aggregateColumnLabelsRange = blocks.ColumnLabelsAggregate;
            var valuesRange = blocks.Values;
            var valuesWritables = blocks.Writables;
            var valuesFormats = blocks.Formats;
            var lineItemStyles = blocks.LineItemStyles;
            var conflictRanges = action.Blocks.Conflicts;
            var rowsToBeDeleted = action.RowsToBeDeleted;
            var columnsToBeDeleted = action.ColumnsToBeDeleted;

            // Writes header labels only on a first import; on re-import the labels already on the
            // sheet are kept.
            InitHeadersRanges(connectionWorker, store, action.QueryDataSuccessAction.FirstImport);
            ConnectionRowColumnLabels.InsertRowColumnLabelRanges(currentSheet, store, rowLabelsRange, columnLabelsRange);

            var grid = GridWorker.InitGridWorker(currentSheet);

            ConnectionHeader.DrawHeader(connectionWorker, grid, store, isFirstImport);
            if (!isFirstImport)
            {
                // On re-import the offset is re-derived from where the column labels actually sit:
                // labels starting on row 5 give RowOffset 4.
                connectionWorker.RowOffset = grid.ColumnLabelRange.Row - 1;
            }

            // Counts blank rows between the bottom of the column labels and the top of the row
            // labels. Example: column labels at Row 3 with 2 rows, row labels at row 6, gives 6 -
            // (3 + 2) = 1.
            int rowOffsetHeader =
                grid.RowLabelRange.Row -
                (grid.ColumnLabelRange.Row + grid.ColumnLabelRange.Rows.Count);
            // Same gap across columns. Example: row labels at column 1 spanning 2 columns, column
            // labels at column 3, gives 3 - (1 + 2) = 0.
            int columnOffsetHeader =
                grid.ColumnLabelRange.Column -
                (grid.RowLabelRange.Column + grid.RowLabelRange.Columns.Count);

            // Header gaps apply only on re-import; a first import uses the worker offsets
            // unchanged.
            int rowOff = isFirstImport
                ? connectionWorker.RowOffset
                : connectionWorker.RowOffset + rowOffsetHeader;

            int columnOff = isFirstImport
                ? connectionWorker.ColumnOffset
                : connectionWorker.ColumnOffset + columnOffsetHeader;

            ConnectionRowAggregateLabels.InsertAggregatedLabelRanges(
                currentSheet,
                store,
                rowLabelsAggregateRange,
                aggregateColumnLabelsRange,
                connectionWorker.RowColumnLabelSizes,
                grid.RowColumnLabelSizes.ColumnWidth,
                grid.RowColumnLabelSizes.RowHeight,
                rowOff, columnOff);

            ConnectionRowHierarchyLabels.InsertRowHierarchicalLabelRanges(currentSheet, store, rowLabelsIndentedRange);

            // A negative index means no line-item dimension sits on the row axis, so no row style
            // is applied.
            if (connectionWorker.LineItemDimInRowIdx >= 0)
            {
                ConnectionRowLineItemStyle.InsertRowLineItemStyleRanges(currentSheet, store, lineItemStyles,
                    connectionWorker.LineItemDimInRowIdx,
                    connectionWorker.Connection.RowDimensions,
                    connectionWorker.RowColumnLabelSizes,
                    grid.RowColumnLabelSizes.ColumnWidth,
                    rowOff,
                    columnOff);
            }

            // Without braces, this condition guards only the single column-style call below it.
            if (connectionWorker.LineItemDimInColumnIdx >= 0)
            ConnectionColumnLineItemStyle.InsertColumnLineItemStyleRanges(currentSheet, store, lineItemStyles,
                connectionWorker.LineItemDimInColumnIdx,
                connectionWorker.Connection.ColumnDimensions,
                connectionWorker.RowColumnLabelSizes,
                grid.RowColumnLabelSizes.RowHeight,
                rowOff,
                columnOff);

            // Value, writable and format ranges use the raw worker offsets, not rowOff/columnOff,
            // so header gaps do not shift them.
            ConnectionValues.InsertValueRanges(currentSheet, store, valuesRange, connectionWorker.RowOffset,
                    connectionWorker.ColumnOffset);
            ConnectionValuesWritable.InsertWritableRanges(currentSheet, store, valuesWritables, connectionWorker.RowOffset,
                    connectionWorker.ColumnOffset);
            ConnectionValuesFormat.InsertFormatRanges(currentSheet, store, valuesFormats, connectionWorker.RowOffset,
                    connectionWorker.ColumnOffset);

            ConnectionValues.InsertValueRangesWithoutMetric(currentSheet, store, valuesRange, connectionWorker.RowOffset,
                    connectionWorker.ColumnOffset);
            // Runs after the values are written, so the conflict state refers to cells that are
            // already filled.
            ManageConflicts(
                    conflictRanges, store);
            DevMetricsHelper.DispatchStartMetric("ADD_LISTENERS");
            Sheets.Add(currentSheet);
            WorksheetListener.AddWorksheetListeners(currentSheet);
            DevMetricsHelper.DispatchEndMetric("ADD_LISTENERS");
            // Stale rows and columns are removed only on re-import, after the listeners are
            // attached.
            if (!isFirstImport)
            {
                ConnectionDeletedRowLabels.DeleteRowLabels(currentSheet, connectionWorker, rowsToBeDeleted);
                ConnectionDeletedColumnLabels.DeleteColumnLabels(currentSheet, connectionWorker, columnsToBeDeleted);
            }

            // Re-read so that nested headers and borders use the layout left after the inserts and
            // deletions.
            grid = GridWorker.InitGridWorker(currentSheet);

            Style.NestedHeadersManager.DrawNestedDimensions(connectionWorker, grid, store);
            DrawRetainingBorders(connectionWorker, grid, currentSheet, isFirstImport);

            Store.Instance.Dispatch(new ReportMetricActionReportEnd());
        }

        /// <summary>
        /// Outlines the label-and-value block with bottom, right and left edges; no top edge is
        /// set.
        /// </summary>
        private static void DrawRetainingBorders(
            ConnectionWorker conWorker, GridWorker gridWorker, Worksheet currentSheet, bool firstImport)
        {
            int cols = conWorker.ColumnLabels.GetLength(0);

            int rowsColumnLabel = conWorker.ColumnLabelCombinations.Count;
            int rowsRowLabel = conWorker.RowLabelCombinations.Count;
            int columnsRowLabel =
                conWorker.RowLabels.GetLength(1);

            // First import example: RowOffset 0, ColumnLabels with 2 rows and 10 row combinations
            // give last row 12. ColumnOffset 0, 5 column combinations and 2 row-label columns give
            // last column 7, so the outline spans A1:G12.
            int rowsLast =
                conWorker.RowOffset + cols + rowsRowLabel;
            int columnsLast =
                conWorker.ColumnOffset + rowsColumnLabel
                + columnsRowLabel;
            // On re-import the end cell comes from the current grid ranges instead of the worker
            // counts.
            if (!firstImport)
            {
                rowsLast = gridWorker.RowLabelRange.Row + gridWorker.RowLabelRange.Rows.Count - 1;
                columnsLast = gridWorker.ColumnLabelRange.Column + gridWorker.ColumnLabelRange.Columns.Count - 1;
            }

            Range firstCell =
                (Range)currentSheet.Cells[
                    conWorker.RowOffset + 1, conWorker.ColumnOffset + 1];
            Range lastCell =
                (Range)currentSheet.Cells[rowsLast, columnsLast];
            Range firstToLast =
                currentSheet.Range[firstCell, lastCell];

            firstToLast.Borders[XlBordersIndex.xlEdgeBottom].LineStyle =
                XlLineStyle.xlContinuous;
            firstToLast.Borders[XlBordersIndex.xlEdgeRight].LineStyle =
                XlLineStyle.xlContinuous;
            firstToLast.Borders[XlBordersIndex.xlEdgeLeft].LineStyle =
                XlLineStyle.xlContinuous;
        }

        /// <summary>
        /// Dispatches nothing for an empty list. The update is sent before the show action, so the
        /// conflict view opens with the new ranges.
        /// </summary>
        private static void ManageConflicts(
            List<RangeProperty> conflictRanges, IStore<AppState> store)
        {
            if (conflictRanges.Count > 0)
            {
                store.Dispatch(ConflictActions.UpdateConflict(conflictRanges));
                store.Dispatch(ConflictActions.ShowConflict());
            }
        }

        /// <summary>
        /// Data arrays are read as [rows, columns]. Example with zero offsets, RowLabels [10,2] and
        /// ColumnLabels [2,5]: row labels start at A3 and cover 2 columns by 10 rows, and column
        /// labels start at C1 and cover 5 columns by 2 rows.
        /// </summary>
        private static void InitHeadersRanges(ConnectionWorker conWorker, IStore<AppState> store, bool firstImport)
        {

            var connection = conWorker.Connection;
            Worksheet currentSheet = conWorker.Sheet;


            int rowLength = conWorker.RowLabels.GetLength(0);
            int columnLength = conWorker.RowLabels.GetLength(1);

            int colLabelRowLength = conWorker.ColumnLabels.GetLength(0);
            int colLabelColumnLength = conWorker.ColumnLabels.GetLength(1);
            DevMetricsHelper.DispatchStartMetric("INITIAL_LABEL_IMPORT");
            DevMetricsHelper.DispatchEndMetric("INITIAL_LABEL_IMPORT");

            if (firstImport)
            {

                // Inside this branch firstImport is true, so the two label ranges get the names
                // RowLabelsRange and ColumnLabelsRange.
                string rowLabelName = firstImport ? "RowLabelsRange" : null;
                string columnLabelName = firstImport ? "ColumnLabelsRange" : null;

                // Arguments are passed column first, then row, then width and height; row labels
                // start just below the column-label block.
                SheetManager.FillRangeWithCellsProperty(
                    currentSheet,
                    1 + conWorker.ColumnOffset,
                    colLabelRowLength + 1 + conWorker.RowOffset,
                    columnLength,
                    rowLength,
                    conWorker.RowLabels,
                    rangeName: rowLabelName);

                // Column labels start one column past the row-label block, on the first row after
                // RowOffset.
                SheetManager.FillRangeWithCellsProperty(
                    currentSheet,
                    columnLength + 1 + conWorker.ColumnOffset,
                    1 + conWorker.RowOffset,
                    colLabelColumnLength,
                    colLabelRowLength,
                    conWorker.ColumnLabels,
                    rangeName: columnLabelName);

                store.Dispatch(DevToolsActions.ReportMetricStart("FORMAT_VISIBLE_ROW_AND_COL"));
                // A null DisplayState is treated as Format being false.
                if (connection.DisplayState?.Format == true)
                {
                    // With Format on, only the column-label block gets the Heading1 style; the row
                    // labels are not styled here.
                    SheetManager.FillRange(currentSheet,
                        conWorker.ColumnOffset + columnLength + 1,
                        conWorker.RowOffset + 1,
                        colLabelColumnLength,
                        colLabelRowLength,
                        style: LineItemStyle.Heading1);
                }
                else
                {
                    // Reaching this branch means Format is not true, so style resolves to None and
                    // both label blocks receive it.
                    LineItemStyle style = connection.DisplayState?.Format == true ? LineItemStyle.Unchecked : LineItemStyle.None;
                    SheetManager.FillRange(currentSheet,
                        conWorker.ColumnOffset + columnLength + 1,
                        conWorker.RowOffset + 1,
                        colLabelColumnLength,
                        colLabelRowLength,
                        style: style);

                    SheetManager.FillRange(currentSheet,
                        conWorker.ColumnOffset + 1,
                        conWorker.RowOffset + colLabelRowLength + 1,
                        columnLength,
                        rowLength,
                        style: style);
                }
                store.Dispatch(DevToolsActions.ReportMetricEnd("FORMAT_VISIBLE_ROW_AND_COL"));

                store.Dispatch(DevToolsActions.ReportMetricStart("INDENT_VISIBLE_ROW_AND_COL"));
                // Indents each row-label cell by its member. Column x of the row block maps to
                // RowDimensions[x], so RowDimensions needs at least as many entries as each
                // combination has members. Dimensions typed exactly "LINEITEM" (case-sensitive)
                // are skipped.
                for (var r = 0; r < conWorker.RowLabelCombinations.Count; r++)
                {
                    var rowMember = conWorker.RowLabelCombinations[r];
                    for (var x = 0; x < rowMember.Members.Count; x++)
                    {
                        if (!connection.RowDimensions[x].Type.Equals("LINEITEM"))
                        {
                            SheetManager.IdentLevel(currentSheet,
                                x + 1 + conWorker.ColumnOffset,
                                r + colLabelRowLength + 1 + conWorker.RowOffset,
                                rowMember.Members[x]);
                        }
                    }
                }
                store.Dispatch(DevToolsActions.ReportMetricEnd("INDENT_VISIBLE_ROW_AND_COL"));
            }
        }


        public static void ModifyListCell(Application xlApp, string value, IStore<AppState> store)
        {
            SelectCellUIState selectCellUIState = store.GetState().Ui.SelectCellUIState;
            // Returns without writing when no cell is selected in UI state.
            if (selectCellUIState == null) return;
            var cellRow = selectCellUIState.Row;
            var cellColumn = selectCellUIState.Column;
            dynamic cell = SheetManager.GetRange(xlApp.ActiveSheet, cellColumn, cellRow, 1, 1);
            // The comparison includes the type, so a cell holding the number 5 and the value "5"
            // differ and the cell is rewritten.
            if (!object.Equals((object)cell.Value2, value))
            {
                SheetManager.FillRange(xlApp.ActiveSheet, cellColumn, cellRow, 1, 1, new object[,] {{value}});
            }
        }
    }
}
