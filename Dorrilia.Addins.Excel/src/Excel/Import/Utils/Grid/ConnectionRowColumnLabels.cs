/*
 * Writes row and column label blocks into the sheet's two named label ranges as formulas, after
 * recording the InsertLabels import step and starting a metric. Each RangeProperty's start is read
 * relative to the top-left of its named range and resized to (end − start + 1) rows and columns.
 * The block gets the formula number format and is then filled cell by cell from Value. Row label
 * blocks also get the shared indent level; column label blocks do not.
 */
using System.Collections.Generic;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Microsoft.Office.Interop.Excel;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Format;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using Dorrilia.Redux;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Import.States;
using Dorrilia.Addins.Excel.Utils;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid
{
    public static class ConnectionRowColumnLabels
    {
        public static void InsertRowColumnLabelRanges(Worksheet sheet, IStore<AppState> store,
            IEnumerable<RangeProperty> rowLabelRanges, IEnumerable<RangeProperty> columnLabelRanges)
        {
            DevMetricsHelper.DispatchStartMetric("INSERT_ROW_COL_LABELS_RANGES");
            store.Dispatch(ImportActions.NextStepImport(ImportStep.InsertLabels));

            var rowRange = SheetManager.FindRangeByName(sheet, SheetRanges.RowLabelsRange);
            var colRange = SheetManager.FindRangeByName(sheet, SheetRanges.ColumnLabelsRange);

            foreach (RangeProperty rowLabelRange in rowLabelRanges)
            {
                // Cells on the named range is 1-based and relative to that range, so RangeStart
                // (2,1) with RangeEnd (4,2) selects a block 3 rows by 2 columns, starting at the
                // range's second row and first column.
                Range rowSubRange = rowRange.Cells[rowLabelRange.RangeStart.Row, rowLabelRange.RangeStart.Column];
                rowSubRange = rowSubRange.Resize[rowLabelRange.RangeEnd.Row - rowLabelRange.RangeStart.Row + 1,
                    rowLabelRange.RangeEnd.Column - rowLabelRange.RangeStart.Column + 1];
                // The number format is set before the formulas are written, so each formula goes
                // into a cell that already has the formula format.
                rowSubRange.IndentLevel = Common.RowColumnLabelsIndentLevel;
                rowSubRange.NumberFormat = FormattingHelper.GetFormulaFormat();

                for (int row = 0; row < rowSubRange.Rows.Count; row++)
                {
                    for (int column = 0; column < rowSubRange.Columns.Count; column++)
                    {
                        // Value is read with 0-based indices while Cells is 1-based, hence the +1
                        // on both axes; Value must cover the whole resized block.
                        rowSubRange.Cells[row + 1, column + 1].Formula = rowLabelRange.Value[row, column];
                    }
                }
            }

            // Uses the same geometry and fill as the row loop, against the column label range and
            // with no indent change.
            foreach (RangeProperty columnLabelRange in columnLabelRanges)
            {
                Range colSubRange = colRange.Cells[columnLabelRange.RangeStart.Row, columnLabelRange.RangeStart.Column];
                colSubRange = colSubRange.Resize[columnLabelRange.RangeEnd.Row - columnLabelRange.RangeStart.Row + 1,
                    columnLabelRange.RangeEnd.Column - columnLabelRange.RangeStart.Column + 1];
                colSubRange.NumberFormat = FormattingHelper.GetFormulaFormat();
                for (int row = 0; row < colSubRange.Rows.Count; row++)
                {
                    for (int column = 0; column < colSubRange.Columns.Count; column++)
                    {
                        colSubRange.Cells[row + 1, column + 1].Formula = columnLabelRange.Value[row, column];
                    }
                }
            }
            // Closes the metric opened at the top; it is not reached if any cell write throws.
            DevMetricsHelper.DispatchEndMetric("INSERT_ROW_COL_LABELS_RANGES");
        }
    }
}
