/*
 * Writes the selected member of each page dimension into one column of grey, bordered cells, one
 * row per dimension in list order. It shows the member's label, or its name when the label is
 * empty.
 */
using System.Collections.Generic;
using System.Drawing;
using Quatavio.Service.Client.BModel;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Style;
using Microsoft.Office.Interop.Excel;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid {
  public static class ConnectionHeaderPageSelectorValuesRange {
    public static int AddPageSelectorValues(Worksheet sheet, int rowOffset, int columnOffset,
                                            ConnectionModel connection, List<Dimension> pageDims) {
      int pageSelectorCounter = 0;
      pageDims.ForEach(dim => {
        var column = columnOffset + 1;
        // The first value sits at rowOffset + 3; with rowOffset 0 and three dimensions, the values
        // fill rows 3, 4 and 5 of column columnOffset + 1.
        var row = rowOffset + 2 + pageSelectorCounter++ + 1;

        Range valueCell = sheet.Cells[row, column];
        long dimId = dim.Id;
        // Throws KeyNotFoundException when the connection holds no selected member for this
        // dimension.
        var selectedMember = connection.SelectedPagesMemberByDimensionId[dimId];
        string value = string.IsNullOrEmpty(selectedMember.Label) ? selectedMember.Name : selectedMember.Label;
        valueCell.Value2 = new object[,] { { value } };
        CellBorderStyle.ApplyStyleToAllCellBorders(valueCell, XlLineStyle.xlContinuous);
        valueCell.Interior.Color = Color.LightGray;
      });

      // Return last row index of page selector
      return 2 + pageDims.Count;
    }
  }
}
