/*
 * Inserts new column labels into the selected connection's sheet. For each new label it re-reads
 * the "ColumnLabelsRange" name, because earlier iterations move cells and can redefine that name.
 * It may shift a one-column block of cells right, then writes one bold header formula per member
 * down the label column. When the label goes first or past the end of the range, it redefines the
 * name one column wider.
 */
using System.Collections.Generic;
using Quatavio.Service.Client.BModel;
using Dorrilia.Addins.Excel.Import.Utils.Api;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Format;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Redux;
using Microsoft.Office.Interop.Excel;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid {
  public static class ConnectionInsertedColumnLabels {
    public static void InsertColumnLabels(Application xlApp, List<MemberHashedValuesEnumerable> newColumnLabels,
                                          IStore<AppState> store) {
      var connectionModel = store.GetState().Connection.GetSelectedConnection();
      var sheet = Sheet.SheetManager.FindSheetByConnection(xlApp, connectionModel);
      var columnLabelsRange = Sheet.SheetManager.FindRangeByName(sheet, "ColumnLabelsRange");
      var rowLabelsRange = Sheet.SheetManager.FindRangeByName(sheet, "RowLabelsRange");
      // The height reaches down to the bottom of the row labels, so an inserted block shifts the
      // value cells under the label as well as the label cells.
      var columnHeight = rowLabelsRange.Row + rowLabelsRange.Rows.Count - columnLabelsRange.Row;
      foreach (MemberHashedValuesEnumerable newColumnLabel in newColumnLabels) {
        columnLabelsRange = Sheet.SheetManager.FindRangeByName(sheet, "ColumnLabelsRange");
        var firstColumnLabelsRangeColumnIndex = columnLabelsRange.Column;
        var columnLabelsRangeRowStart = columnLabelsRange.Row;
        var initialColumnLabelsRangeWidth = columnLabelsRange.Columns.Count;
        var initialColumnLabelsRangeHeight = columnLabelsRange.Rows.Count;

        // RowIndex is used as the 1-based column position inside the column-label range.
        var targetColumnIndex = newColumnLabel.RowIndex;
        var members = newColumnLabel.Members;

        // With the label range starting at column 4 and 5 columns wide, target 2 lands on column
        // 5, and the last label column is 8.
        int columnPosition = firstColumnLabelsRangeColumnIndex + targetColumnIndex - 1;
        int lastColumnLabelsRangeColumn = firstColumnLabelsRangeColumnIndex +
                                          initialColumnLabelsRangeWidth - 1;
        var isFirstColumn = targetColumnIndex == 1;
        var insertionIsAfterLabelCell = columnPosition > lastColumnLabelsRangeColumn;

        Range columnRangeToInsert = Sheet.SheetManager.GetRange(sheet,
                                                                columnPosition,
                                                                columnLabelsRangeRowStart,
                                                                1,
                                                                columnHeight);

        // The relative target index is compared with the absolute last column. Cells shift right
        // only when it is smaller; otherwise the formulas below are written over the cells already
        // at columnPosition.
        if (targetColumnIndex < lastColumnLabelsRangeColumn) {
          columnRangeToInsert.Insert(XlDirection.xlToRight, XlInsertFormatOrigin.xlFormatFromRightOrBelow);
        }

        // Formulas fill only the label rows, not the full block height used for the insert.
        int chooseFormulaHeight = columnLabelsRange.Rows.Count;
        Range newColumnRange = Sheet.SheetManager.GetRange(sheet,
                                                           columnPosition,
                                                           columnLabelsRangeRowStart,
                                                           1,
                                                           chooseFormulaHeight);
        FillRangeWithHeaderChooseFormula(members, newColumnRange);


        // Inserting at the first column pushes the named range right past the new column, and
        // appending past its last column falls outside it. In both cases the name is redefined
        // with one more column, starting at the new column for a first-column insert. Inserts at
        // other positions leave the name as it is.
        if (isFirstColumn || insertionIsAfterLabelCell) {
          int columnLabelRangeColumnStart = isFirstColumn ? columnPosition : firstColumnLabelsRangeColumnIndex;
          Range newGrid = Sheet.SheetManager.GetRange(sheet,
                                                      columnLabelRangeColumnStart,
                                                      columnLabelsRangeRowStart,
                                                      initialColumnLabelsRangeWidth + 1,
                                                      initialColumnLabelsRangeHeight);

          Sheet.SheetManager.AddNamedRange(sheet, newGrid, "ColumnLabelsRange");
        }
      }
    }

    /// <summary>
    /// Writes member j's header formula into row j + 1 of the column, with the formula number
    /// format and bold font. A null range leaves the sheet untouched.
    /// </summary>
    private static void
      FillRangeWithHeaderChooseFormula(List<DimensionMember> members, Range newColumnRange) {
      if (newColumnRange == null)
        return;

      for (var j = 0; j < members.Count; j++) {
        DimensionMember member = members[j];
        dynamic cell = newColumnRange.Cells[j + 1, 1];
        cell.Formula = QueryResultManager.GetHeaderCellFormula(member);
        cell.NumberFormat = FormattingHelper.GetFormulaFormat();
        cell.Font.Bold = true;
      }
    }
  }
}
