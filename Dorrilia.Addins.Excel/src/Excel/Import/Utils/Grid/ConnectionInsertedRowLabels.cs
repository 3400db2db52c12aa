using System.Collections.Generic;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Import.Utils.Api;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Format;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid
{
    /// <summary>
    /// The static class <c>ConnectionInsertedRowLabels</c> is responsible for subroutines that are to do with inserting into row labels.
    /// </summary>
    public static class ConnectionInsertedRowLabels
    {
        /// <summary>
        /// The method <c>InsertRowLabels</c> begins the process of inserting row labels 
        /// by inspecting the selected connection and finding the sheet by it, retrieving the 
        /// column and row labels ranges, it then iterates over the new rows of member hashed values.
        /// For each new row it inserts worksheet cells where needed, fills the header formulas 
        /// of its members and extends the row labels range when the new row lies at its edge.
        /// </summary>
        /// <param name="xlApp">the Excel application holding the connection's worksheet</param>
        /// <param name="newRowLabels">a pre-defined list of member hashed values enumerable</param>
        /// <param name="store">redux store of all necessary data for import</param>
        public static void InsertRowLabels(Microsoft.Office.Interop.Excel.Application xlApp,
            List<MemberHashedValuesEnumerable> newRowLabels, IStore<AppState> store)
        {
            ConnectionModel selectedConnectionState = store.GetState().Connection.GetSelectedConnection();
            Microsoft.Office.Interop.Excel.Worksheet validSheet = SheetManager.FindSheetByConnection(xlApp, selectedConnectionState);
            Microsoft.Office.Interop.Excel.Range colRange = SheetManager.FindRangeByName(validSheet, "ColumnLabelsRange");
            Microsoft.Office.Interop.Excel.Range rowRange = SheetManager.FindRangeByName(validSheet, "RowLabelsRange");

            // The width runs from the first row-label column to the last column-label column, e.g.
            // row labels at column 2 and column labels at columns 5 to 10 give 10 - 2 + 1 = 9
            // cells.
            int columnsCount = colRange.Column + colRange.Columns.Count - rowRange.Column; // width of the inserted row cells

            foreach (var newMemHashedValues in newRowLabels)
            {
                // re-evaluate Excel worksheet parameters for each inserted new row
                rowRange = SheetManager.FindRangeByName(validSheet, "RowLabelsRange");
                int fRowFirstColumn = rowRange.Column;
                int fRowFirstRow = rowRange.Row;
                int fRowsRangeColCount = rowRange.Columns.Count;
                int fRowsRangeRowCount = rowRange.Rows.Count;
                int iNewRow = newMemHashedValues.RowIndex;
                List<Quatavio.Service.Client.BModel.DimensionMember> dataMembers = newMemHashedValues.Members;

                // RowIndex is 1-based within the labels range, so with the range starting at row
                // 4, index 3 maps to worksheet row 6.
                int stOfFormulaRange = fRowFirstRow + iNewRow - 1; // For Header cell formula
                int currentFormulaRowEnd = fRowFirstRow + fRowsRangeRowCount - 1; // For Header cell formula

                bool isAddingNewRowOnTopOfRangeHeader = iNewRow == 1;
                // A target row past the last row of the range means the label is appended below
                // it, which needs no shift but does need the range to grow.
                bool isAddingNewRowBelowRangeHeader = stOfFormulaRange > currentFormulaRowEnd;

                // The destination is one row tall and spans both the row-label columns and the
                // data columns, so labels and their values move together.
                Microsoft.Office.Interop.Excel.Range destinationRange = SheetManager.GetRange(validSheet,
                    fRowFirstColumn, stOfFormulaRange, columnsCount, 1);

                // Shift existing cells down only while the new row index is before the current end row
                if (iNewRow < currentFormulaRowEnd)
                {
                    // Inserting shifts the cells below down one row, keeping existing labels and
                    // data aligned.
                    destinationRange.Insert(Microsoft.Office.Interop.Excel.XlDirection.xlDown, Microsoft.Office.Interop.Excel.XlInsertFormatOrigin.xlFormatFromRightOrBelow);
                }

                // Only the row-label columns get header formulas; the data columns of the inserted
                // row are left empty.
                int rowRangeDestinationColumnCount = rowRange.Columns.Count;

                Microsoft.Office.Interop.Excel.Range linkingHeaderRange = SheetManager.GetRange(
                    validSheet, fRowFirstColumn, stOfFormulaRange, rowRangeDestinationColumnCount, 1);

                FillRangeWithHeaderChooseFormula(dataMembers, linkingHeaderRange);
                // extend the row labels range by one row if the new row lies at its top or below its end
                if (isAddingNewRowOnTopOfRangeHeader || isAddingNewRowBelowRangeHeader)
                {
                    // For an insert at the top, the new row sits at the old start row and the
                    // range is rebuilt from there with one extra row; for an append, the old start
                    // is kept.
                    int firstRowOfRange = isAddingNewRowOnTopOfRangeHeader ? stOfFormulaRange : fRowFirstRow;
                    Microsoft.Office.Interop.Excel.Range newRowRange = SheetManager.GetRange(validSheet, fRowFirstColumn, firstRowOfRange, fRowsRangeColCount, fRowsRangeRowCount + 1);

                    // Re-registering the name under the same key is what lets the next iteration
                    // read the grown range.
                    SheetManager.AddNamedRange(validSheet, newRowRange, "RowLabelsRange", null);
                }
            }
        }

        /// <summary>
        /// The method <c>FillRangeWithHeaderChooseFormula</c> writes the header formula and the formula number format
        /// of each member into the matching cell of the new row.
        /// </summary>
        /// <param name="members">the dimension members of the new row, one per column</param>
        /// <param name="newRowRange">the row range to fill; nothing is done when it is null</param>
        private static void FillRangeWithHeaderChooseFormula(List<Quatavio.Service.Client.BModel.DimensionMember> members, Microsoft.Office.Interop.Excel.Range newRowRange)
        {
            if (newRowRange == null)
            {
                return;
            }

            // Members are written left to right, one per column, so a list longer than the label
            // width would spill past the range.
            for (var i = 0; i < members.Count; i++)
            {
                Quatavio.Service.Client.BModel.DimensionMember member = members[i];
                dynamic cell = newRowRange.Cells[1, i + 1];
                cell.Formula = QueryResultManager.GetHeaderCellFormula(member);
                cell.NumberFormat = FormattingHelper.GetFormulaFormat();
            }
        }
    }
}
