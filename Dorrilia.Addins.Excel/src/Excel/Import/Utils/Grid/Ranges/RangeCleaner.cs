/*
 * Clears the part of the active sheet that a connection's grid covers. The area runs from the
 * connection's starting cell to the last row of the RowLabelsRange named range and the last column
 * of the ColumnLabelsRange named range. Range.Clear removes both values and formatting. If either
 * named range is not found, nothing is cleared.
 */
using System;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using Microsoft.Office.Interop.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges
{
    public static class RangeCleaner
    {
        public static void CleanConnectionRange(Microsoft.Office.Interop.Excel.Application xlApp, ConnectionModel connection)
        {
            var workbook = xlApp.ActiveWorkbook;
            Worksheet worksheet = workbook.ActiveSheet;

            // Element 2 is parsed as the row and element 1 as the column, and int.Parse throws if
            // either one is not an integer.
            var startingRow = int.Parse(connection.StartingCell[2]);
            var startingColumn = int.Parse(connection.StartingCell[1]);
            var rowLabelsRange = SheetManager.FindRangeByName(worksheet, "RowLabelsRange");
            var columnLabelsRange = SheetManager.FindRangeByName(worksheet, "ColumnLabelsRange");
            if (rowLabelsRange == null || columnLabelsRange == null) { return; }

            // For example, a RowLabelsRange starting at row 5 with 10 rows ends at row 14.
            var lastRow = rowLabelsRange.Row + rowLabelsRange.Rows.Count - 1;
            var lastColumn = columnLabelsRange.Column + columnLabelsRange.Columns.Count - 1;

            var firstCell = worksheet.Cells[startingRow, startingColumn];
            var lastCell = worksheet.Cells[lastRow, lastColumn];

            worksheet.Range[firstCell, lastCell].Clear();
        }
    }
}
