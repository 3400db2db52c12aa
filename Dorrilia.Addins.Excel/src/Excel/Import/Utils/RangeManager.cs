/*
 * Layout helpers for a connection sheet. They style header ranges and test whether a cell lies in
 * the value grid bounded by the two named label ranges. They also react to whole rows or columns
 * being added or removed in front of the grid: either a new starting cell is dispatched to the
 * store, or the edit is undone with events switched off.
 */
using System;
using System.Collections.Generic;
using Dorrilia.Addins.Excel.Connection;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Redux;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;

namespace Dorrilia.Addins.Excel.Import.Utils {
  public static class RangeManager {
    /// <summary>
    /// Banded leaves the range unchanged and Heading1 makes it bold. Any other style throws.
    /// </summary>
    public static void ApplyColumnHeaderStyle(Range range, Api.LineItemStyle style) {
      switch (style) {
        case Api.LineItemStyle.Banded: {
          break;
        }
        case Api.LineItemStyle.Heading1: {
          range.Font.Bold = true;
          break;
        }
        default:
          throw new ArgumentOutOfRangeException("style", style, null);
      }
    }

    /// <summary>
    /// Bounds are inclusive. With colOffset 0, 2 row-label columns and 5 column-label columns,
    /// value columns are 3 to 7. With rowOffset 0, 2 page dimensions, 1 column-label row and 10
    /// row-label rows, value rows are 6 to 15.
    /// </summary>
    public static bool IsCellInValueGrid(Range target, Worksheet sheet, int rowOffset, int colOffset, int nbPageDimensions) {
      Range columnLabels = SheetManager.FindRangeByName(sheet, "ColumnLabelsRange");
      Range rowLabels = SheetManager.FindRangeByName(sheet, "RowLabelsRange");

      bool columnIsInValueGrid = target.Column > colOffset + rowLabels.Columns.Count &&
                                 !(target.Column > colOffset + rowLabels.Columns.Count + columnLabels.Columns.Count);
      bool rowIsInValueGrid = target.Row > 2 + nbPageDimensions + rowOffset + columnLabels.Rows.Count &&
                              !(target.Row >
                                2 + nbPageDimensions + rowOffset + columnLabels.Rows.Count + rowLabels.Rows.Count);

      return columnIsInValueGrid && rowIsInValueGrid;
    }

    /// <summary>
    /// Events are off during the undo so it does not fire the sheet change handling again; finally
    /// turns them back on even if Undo throws.
    /// </summary>
    private static void Undo() {
      var xlApplication = (Application)ExcelDnaUtil.Application;
      xlApplication.EnableEvents = false;
      try {
        xlApplication.Undo();
      } finally {
        xlApplication.EnableEvents = true;
      }
    }

    /// <summary>
    /// Returns ["", column, row] as strings when the grid's top-left corner has moved in an
    /// accepted way. It returns null when nothing changed, when the case is not handled, or after
    /// undoing the edit.
    /// </summary>
    private static List<string> ComputeNewStartingCell(ConnectionModel connection, Range target) {
      // Fetching all the useful cells from the Dorrilia sheet
      Range columnLabelsRange = SheetManager.FindRangeByName(target.Worksheet, "ColumnLabelsRange");
      Range rowLabelsRange = SheetManager.FindRangeByName(target.Worksheet, "RowLabelsRange");

      // Cancelling edition if cell columns or row labels are deleted
      if (columnLabelsRange == null || rowLabelsRange == null) {
        Undo();
        return null;
      }

      // computing offsets and possibilities
      int rowOffset = 2 + connection.PageDimensions.Count;
      // Column labels start rowOffset rows below the starting cell; with 2 page dimensions
      // rowOffset is 4, so labels at row 9 give starting row 5.
      int currentStartingRow = columnLabelsRange.Row - rowOffset;
      int currentStartingColumn = rowLabelsRange.Column;
      int targetEndColumn = target.Column + target.Columns.Count - 1;
      int targetEndRow = target.Row + target.Rows.Count - 1;
      // The stored starting cell keeps the column at index 1 and the row at index 2; int.Parse
      // throws FormatException on non-numeric text.
      int previousStartingRow = int.Parse(connection.StartingCell[2]);
      int previousStartingColumn = int.Parse(connection.StartingCell[1]);

      // nothing changed for the starting cell
      if (currentStartingRow == previousStartingRow && currentStartingColumn == previousStartingColumn) {
        return null;
      }

      // If first Columns
      if (target.Columns.Count >= 10000) {
        // If copy starts at row smaller than startingCell row 
        if (target.Row <= previousStartingRow) {
          // If copy ends on the topleft starting cell, update startingCell
          if (currentStartingRow >= previousStartingRow && targetEndRow <= currentStartingRow) {
            // A target at least 10000 columns wide is treated as whole rows. If the grid stayed or
            // moved down and the target ends at or above the new start, the move is accepted: with
            // start row 5 and two rows inserted at row 3, the current row is 7 and the target ends
            // at 4.
            return new List<string> { "", currentStartingColumn.ToString(), currentStartingRow.ToString() };
          } else if (currentStartingRow < previousStartingRow) {
            // The grid moved up, so rows were removed. This is accepted only when the removed rows
            // end at or before the old start row and do not begin on it; anything else is undone.
            if (target.Row != previousStartingRow && targetEndRow <= previousStartingRow) {
              return new List<string> { "", currentStartingColumn.ToString(), currentStartingRow.ToString() };
            } else {
              Undo();
              return null;
            }
          }
        } else {
          // If copy is on connection zone, just undo
          if (target.Row >= previousStartingRow && target.Row < previousStartingRow + rowOffset) {
            // Whole-row edits below the start that begin inside the header block, rows start to
            // start + rowOffset - 1, are undone.
            Undo();
            return null;
          }
        }
      }

      // If first rows
      if (target.Rows.Count >= 10000 && target.Column <= previousStartingColumn) {
        // If copy ends on the topleft starting cell, update startingCell
        if (currentStartingColumn >= previousStartingColumn && targetEndColumn <= currentStartingColumn) {
          // A target at least 10000 rows tall is treated as whole columns at or left of the start
          // column. For example, with start column 3 and one column inserted at column 2, the
          // current column is 4 and the target ends at 2, so column 4 is accepted.
          return new List<string> { "", currentStartingColumn.ToString(), currentStartingRow.ToString() };
        }

        // If copy ends before the previous startingCell column
        if (currentStartingColumn < previousStartingColumn && targetEndColumn <= previousStartingColumn) {
          // Columns removed entirely before the old start column: the grid's new left edge is
          // accepted.
          return new List<string> { "", currentStartingColumn.ToString(), currentStartingRow.ToString() };
        }
      }

      // Other edits keep the stored starting cell and are not undone.
      return null;
    }

    /// <summary>
    /// Only the selected connection is examined; the store changes only when a new starting cell
    /// was computed.
    /// </summary>
    public static void HandleAddingFirstRowOrColumn(Range target, IStore<AppState> store) {
      ConnectionModel connection = store.GetState().Connection.GetSelectedConnection();

      // Connection found
      if (connection != null) {
        // get new cell start
        List<string> newStartingCell = ComputeNewStartingCell(connection, target);

        // Starting cell updated
        if (newStartingCell != null) {
          // update starting cells
          store.Dispatch(new ModifyStartingCellAction(newStartingCell));
        }
      }
    }
  }
}
