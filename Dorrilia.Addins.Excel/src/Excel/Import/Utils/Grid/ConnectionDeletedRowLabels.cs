using System.Collections.Generic;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using Microsoft.Office.Interop.Excel;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid
{
    /// <summary>
    /// The static class <c>ConnectionDeletedRowLabels</c> works with enumerated version of the column ranges, and clears and deletes the row ranges.
    /// </summary>
    public static class ConnectionDeletedRowLabels
    {
        /// <summary>
        /// The method <c>DeleteRowLabels</c> finds the column labels and row labels ranges and clears and deletes the rows of each deleted label,
        /// shifting each label's start row by the number of rows already deleted.
        /// </summary>
        /// <param name="sheet">the worksheet holding the connection's grid</param>
        /// <param name="conWorker">the connection worker; not used</param>
        /// <param name="deletedRowLabels">the enumerable list of ranges with start, middle, and end indexes</param>
        public static void DeleteRowLabels(Microsoft.Office.Interop.Excel.Worksheet sheet, ConnectionWorker conWorker,
            List<RangeProperty> deletedRowLabels)
        {
            Microsoft.Office.Interop.Excel.Range colRange = SheetManager.FindRangeByName(sheet, "ColumnLabelsRange");
            Microsoft.Office.Interop.Excel.Range rowRange = SheetManager.FindRangeByName(sheet, "RowLabelsRange");

            // The same span as on insert: from the first row-label column through the last
            // column-label column.
            int columnsCount = colRange.Column + colRange.Columns.Count - rowRange.Column; // width of the deleted row cells
            int rowsCount = 0;

            foreach (var label in deletedRowLabels)
            {
                // Each deletion removes rows and pulls later rows up, so earlier deletions are
                // subtracted. E.g. after deleting 2 rows, a label at relative rows 7 to 8 becomes
                // 5 to 6.
                int rowRangeStart = label.RangeStart.Row - rowsCount;
                // The end row is shifted by the same amount, so the count equals the label's
                // original height.
                int rowRangeCount = label.RangeEnd.Row - rowsCount - rowRangeStart + 1;

                // Converts the 1-based relative row into a worksheet row using the range start as
                // it was read before the loop.
                int deleteCellRowStart = rowRange.Row - 1 + rowRangeStart;

                ClearRowRange(SheetManager.GetRange(sheet,
                    rowRange.Column,
                    deleteCellRowStart,
                    columnsCount,
                    rowRangeCount));

                // This assumes the labels are ordered by start row, since the offset only accounts
                // for rows above.
                rowsCount += rowRangeCount;
            }
        }

        /// <summary>
        /// The method <c>ClearRowRange</c> clears the range's content, outline and borders and then deletes it
        /// </summary>
        /// <param name="range">range of values to clear and delete</param>
        private static void ClearRowRange(Microsoft.Office.Interop.Excel.Range range)
        {
            // Content, outline grouping and borders are cleared before the delete so none of them
            // are carried onto the shifted cells.
            range.Clear();
            range.ClearOutline();
            range.Borders.LineStyle = XlLineStyle.xlLineStyleNone;
            range.Delete();
        }
    }
}
