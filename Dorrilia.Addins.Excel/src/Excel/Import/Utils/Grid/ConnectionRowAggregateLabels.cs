using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Import.States;
using Dorrilia.Addins.Excel.Import.Utils.Api;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Model;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Addins.Excel.Utils;
using Dorrilia.Redux;
using Quatavio.Service.Client.BModel;
using log4net;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid
{
    /// <summary>
    /// This static class <c>ConnectionRowAggregateLabels</c> is responsible for inserting row aggregate labels.
    /// </summary>
    public static class ConnectionRowAggregateLabels
    {
        /// <summary>
        /// The method <c>InsertAggregatedLabelRanges</c> styles the aggregated row and column labels and their cells in the valid excel worksheet.
        /// </summary>
        /// <param name="sheet">the worksheet holding the connection's grid</param>
        /// <param name="store">redux store of appstate object encapsulates all states for validation and rendering to excel worksheet</param>
        /// <param name="rowLabelHierachicalRanges">enumerable of row label ranges with start and end coordinates</param>
        /// <param name="columnLabelHierachicalRanges">enumerable of column label ranges with start and end coordinates</param>
        /// <param name="labelSizes">dimensions and magnitudes of rows and columns</param>
        /// <param name="columnLabelsWidth">width of column label view area</param>
        /// <param name="columnLabelsHeight">heigth of column label view area</param>
        /// <param name="rowOffset">y-axis offset from starting row index</param>
        /// <param name="columnOffset">x-axis offset from starting column index</param>
        public static void InsertAggregatedLabelRanges(
            Microsoft.Office.Interop.Excel.Worksheet sheet,
            IStore<AppState> store,
            IEnumerable<RangeProperty> rowLabelHierachicalRanges,
            IEnumerable<RangeProperty> columnLabelHierachicalRanges,
            RowColumnLabelSizes labelSizes,
            int columnLabelsWidth,
            int columnLabelsHeight, int rowOffset, int columnOffset)
        {
            // dimension and dimmension labels
            int rowLabelsWidth = labelSizes.RowWidth;
            // Column-label header height, used to push aggregate rows below the header block.
            int columnLabelsHeader = labelSizes.ColumnHeight;

            Microsoft.Office.Interop.Excel.Range validRowRange = SheetManager.FindRangeByName(sheet, "RowLabelsRange");

            foreach (RangeProperty rowWorksheet in rowLabelHierachicalRanges)
            {
                // Despite the names, rowStart holds a column and colStart holds a row, because
                // Cells takes (row, column) and they are passed in that order.
                int rowStart = rowWorksheet.RangeStart.Column;
                int colStart = rowWorksheet.RangeStart.Row;
                // Inclusive row count of the aggregate label, e.g. rows 4 to 6 give 3.
                int rowRange = rowWorksheet.RangeEnd.Row - rowWorksheet.RangeStart.Row + 1;

                ((Microsoft.Office.Interop.Excel.Range)validRowRange.Cells[colStart, rowStart]).Resize[rowWorksheet.RangeEnd.Row - rowWorksheet.RangeStart.Row + 1].Font.Bold = true;

                // Cells begin just right of the row labels, so the +1 moves to the first data
                // column past the offset.
                int aggregationStartColumn = columnOffset + rowLabelsWidth + 1;
                // The relative label row is shifted down past the column-label header and the
                // sheet offset to reach the matching data row.
                int aggregationStartRow = colStart + columnLabelsHeader + rowOffset;

                // Every data column of the aggregate row, across the column-label width, gets a
                // bottom border.
                ApplyRowAggregateCellsStyle(SheetManager.GetRange(sheet, aggregationStartColumn, aggregationStartRow, columnLabelsWidth, rowRange));
            }

            foreach (RangeProperty colWorksheet in columnLabelHierachicalRanges)
            {
                int columnStart = colWorksheet.RangeStart.Column;
                // Inclusive column count of the aggregate column label.
                int rowRangeColumnStartColSum = colWorksheet.RangeEnd.Column - colWorksheet.RangeStart.Column + 1;
                int aggregationStartColumn = columnStart + rowLabelsWidth + columnOffset;
                // Column borders start on the first data row below the header and run down the
                // height given by columnLabelsHeight.
                int aggregationStartRow = rowOffset + columnLabelsHeader + 1;

                ApplyColumnAggregateCellsStyle(SheetManager.GetRange(sheet, aggregationStartColumn, aggregationStartRow, rowRangeColumnStartColSum, columnLabelsHeight));
            }
        }

        /// <summary>
        /// The method <c>ApplyRowAggregateCellsStyle</c> draws a continuous bottom border under each row of the range.
        /// </summary>
        /// <param name="range">the range whose rows get a bottom border</param>
        public static void ApplyRowAggregateCellsStyle(Microsoft.Office.Interop.Excel.Range range)
        {
            int rCnt = range.Rows.Count;
            for (int row = 1; row <= rCnt; row++)
            {
                var testRowRange = range.Rows[row];

                // A null row ends the loop early, leaving any later rows without a border.
                if (testRowRange == null) { return; }

                // Borders are set row by row so each row gets its own bottom edge; one call on the
                // whole range would draw only its outer bottom edge.
                testRowRange.Borders[XlBordersIndex.xlEdgeBottom].LineStyle = XlLineStyle.xlContinuous;
            }
        }

        /// <summary>
        /// The method <c>ApplyColumnAggregateCellsStyle</c> draws a continuous right border beside each column of the range.
        /// </summary>
        /// <param name="range">the range whose columns get a right border</param>
        public static void ApplyColumnAggregateCellsStyle(Microsoft.Office.Interop.Excel.Range range)
        {
            int rCnt = range.Columns.Count;
            for (int row = 1; row <= rCnt; row++)
            {
                // The loop variable counts columns, despite its name.
                var testColRange = range.Columns[row];
                if (testColRange == null) { return; }
                // Setting the right edge per column draws a line after every column instead of
                // only along the range's right side.
                testColRange.Borders[XlBordersIndex.xlEdgeRight].LineStyle = XlLineStyle.xlContinuous;
            }
        }
    }
}
