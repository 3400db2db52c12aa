/*
 * Sets the indent of row label cells inside the sheet's "RowLabelsRange" named range to each
 * range's own IndentLevel, so hierarchy levels show as indentation. Each block is one column wide,
 * at the range's start column, whatever its end column is. The store argument is not read.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using Dorrilia.Redux;
using Dorrilia.Addins.Excel.States;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid
{
    public static class ConnectionRowHierarchyLabels
    {
        public static void InsertRowHierarchicalLabelRanges(Worksheet sheet, IStore<AppState> store,
            IEnumerable<RangeProperty> rowLabelHierachicalRanges)
        {
            var allRowRange = SheetManager.FindRangeByName(sheet, "RowLabelsRange");

            foreach (RangeProperty rowLabelHierachicalRange in rowLabelHierachicalRanges)
            {
                // Resize with only a row count keeps the single cell's width of one column; start
                // row 3 and end row 5 give three cells in the start column.
                Range allRowSubRange = allRowRange.Cells[rowLabelHierachicalRange.RangeStart.Row, rowLabelHierachicalRange.RangeStart.Column]
                    .Resize[rowLabelHierachicalRange.RangeEnd.Row - rowLabelHierachicalRange.RangeStart.Row + 1];
                allRowSubRange.IndentLevel = rowLabelHierachicalRange.IndentLevel;
            }
        }
    }
}
