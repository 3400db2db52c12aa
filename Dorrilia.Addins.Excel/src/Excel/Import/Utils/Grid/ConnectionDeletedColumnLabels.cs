/*
 * Removes column-label blocks from a connection sheet's grid. For each deleted label it clears and
 * then deletes a block of cells that starts at the column-label row and runs down to the last row
 * of the row-label range, so the values under that label go with it.
 */
using System.Collections.Generic;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Microsoft.Office.Interop.Excel;


namespace Dorrilia.Addins.Excel.Import.Utils.Grid {
  public static class ConnectionDeletedColumnLabels {
    public static void DeleteColumnLabels(Worksheet sheet, ConnectionWorker conWorker,
                                          List<RangeProperty> deletedColumnLabels) {
      var columnLabelsRange = Sheet.SheetManager.FindRangeByName(sheet, "ColumnLabelsRange");
      var rowLabelsRange = Sheet.SheetManager.FindRangeByName(sheet, "RowLabelsRange");
      // Height runs from the top of the column labels to the bottom of the row labels: with column
      // labels at row 5 and row labels at rows 8 to 17, it is 8 + 10 - 5 = 13 rows.
      var columnHeight = rowLabelsRange.Row + rowLabelsRange.Rows.Count - columnLabelsRange.Row;

      var offset = 0;
      foreach (RangeProperty deletedColumnLabel in deletedColumnLabels) {
        // Each deletion moves later columns left, so offset subtracts the widths already removed;
        // for labels at 3-4 and then 7, the second block is taken from column 7 - 2 = 5. This
        // works when the list is ordered left to right.
        int deltaOffsetAndColumnStartIndex = deletedColumnLabel.RangeStart.Column - offset;
        int deletedColumnLabelWidth =
          deletedColumnLabel.RangeEnd.Column - offset - deltaOffsetAndColumnStartIndex + 1;
        // RangeStart.Column counts from 1 at the first column of the column-label range.
        var deletedColumnLabelStartColumn =
          columnLabelsRange.Column - 1 + deltaOffsetAndColumnStartIndex;
        ClearColumnRange(Sheet.SheetManager.GetRange(sheet,
                                                     deletedColumnLabelStartColumn,
                                                     columnLabelsRange.Row,
                                                     deletedColumnLabelWidth,
                                                     columnHeight));
        offset += deletedColumnLabelWidth;
      }
    }

    /// <summary>
    /// Removes contents, formats, outline grouping and borders before deleting the cells
    /// themselves.
    /// </summary>
    private static void ClearColumnRange(Range columnRange) {
      columnRange.Clear();
      columnRange.ClearOutline();
      columnRange.Borders.LineStyle = XlLineStyle.xlLineStyleNone;
      columnRange.Delete();
    }
  }
}
