/*
 * Styles line-item row labels and, in some layouts, the data cells beside them. For each range,
 * its style is converted, its height is end row − start row + 1, and the label style goes to a
 * one-column strip in the line-item dimension's label column. The cell style then spans
 * columnLabelsWidth columns to the right of the row label block, over the same rows. Positions are
 * shifted by the sheet offsets and pushed down by the column label block's height.
 * SheetManager.GetRange is called with column, row, width and height, in that order.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Import.Utils.Api;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Model;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Style;
using Dorrilia.Redux;
using Dorrilia.Addins.Excel.States;
using Quatavio.Service.Client.BModel;
using Dorrilia.Addins.Excel.Utils;
using Dorrilia.Addins.Excel.Import.States;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid
{
    public static class ConnectionRowLineItemStyle
    {
        public static void InsertRowLineItemStyleRanges(Worksheet sheet, IStore<AppState> store,
            IEnumerable<RangeProperty> rowLineItemStyleRanges, int lineItemDimInRowIdx,
            List<Dimension> rowDimensions, RowColumnLabelSizes labelSizes, int columnLabelsWidth, int rowOffset,
            int columnOffset)
        {
            DevMetricsHelper.DispatchStartMetric("INSERTING_ROW_LINE_ITEM_STYLE_RANGES");
            store.Dispatch(ImportActions.NextStepImport(ImportStep.InsertLabels));
            int rowHeaderColumnOffset = labelSizes.RowWidth; // width of the labels for row column
            // The height of the column label block; every styled row sits below it.
            int rolColumnLabelOffset = labelSizes.ColumnHeight;
            foreach (RangeProperty lineItemColumnStyle in rowLineItemStyleRanges)
            {
                LineItemStyle lineItemStyle = LineItemStyleUtils.FromDorriliaStyle(lineItemColumnStyle.Style);

                // Only the height is taken from the range; the styled width is fixed at one column
                // for labels and columnLabelsWidth for cells.
                int columnHeight = lineItemColumnStyle.RangeEnd.Row - lineItemColumnStyle.RangeStart.Row + 1;
                int columnPos = lineItemColumnStyle.RangeStart.Column;
                int rowPos = lineItemColumnStyle.RangeStart.Row;

                // Example: columnPos 1, columnOffset 0 and lineItemDimInRowIdx 1 give column 2;
                // rowPos 1, rowOffset 3 and a column label height of 2 give row 6.
                RowLineItemStyle.ApplyRowLineItemLabelsStyle(
                    SheetManager.GetRange(sheet, columnPos + columnOffset + lineItemDimInRowIdx,
                        rowPos + rowOffset + rolColumnLabelOffset, 1, columnHeight), lineItemStyle);

                bool isSingleRowDimension = rowDimensions.Count == 1;
                bool isRowDimensionLineItem = lineItemDimInRowIdx == rowDimensions.Count - 1;

                // Cell styling runs only when there is a single row dimension or when the
                // line-item dimension is the last row dimension; otherwise only the label strip is
                // styled.
                if (isSingleRowDimension || isRowDimensionLineItem)
                {
                    RowLineItemStyle.ApplyRowLineItemCellsStyle(
                        SheetManager.GetRange(sheet, columnPos + columnOffset + rowHeaderColumnOffset,
                            rowPos + rolColumnLabelOffset + rowOffset, columnLabelsWidth, columnHeight), lineItemStyle);
                }
            }
            DevMetricsHelper.DispatchEndMetric("INSERTING_ROW_LINE_ITEM_STYLE_RANGES");
        }
    }
}
