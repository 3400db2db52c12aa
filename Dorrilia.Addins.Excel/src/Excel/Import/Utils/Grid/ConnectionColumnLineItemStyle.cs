using System.Collections.Generic;
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Import.States;
using Dorrilia.Addins.Excel.Import.Utils.Api;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Model;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Style;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Addins.Excel.Utils;
using Dorrilia.Redux;
using log4net;
using Quatavio.Service.Client.BModel;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid
{
    /// <summary>
    /// The static class <c>ConnectionColumnLineItemStyle</c> is responsible for styling the line item columns of the grid.
    /// </summary>
    public static class ConnectionColumnLineItemStyle
    {
        /// <summary>
        /// The method <c>InsertColumnLineItemstyleRanges</c> is responsible for styling the ranges in a valid worksheet.
        /// </summary>
        /// <param name="sheet">the worksheet holding the connection's grid</param>
        /// <param name="store">redux store of appstate object encapsulates all states for validation and rendering to excel worksheet</param>
        /// <param name="columnLineItemStyleRanges">Start, Boundaries, End of line item ranges. Styles applied based on start, boundaries and end of column line item style ranges</param>
        /// <param name="lineItemDimInColumnIdx">index of the line item dimension among the column dimensions</param>
        /// <param name="columnDimensions">columndimensions enumerated for iterative purposes</param>
        /// <param name="labelSizes">dimensions and magnitudes of rows and columns with the column and row labels</param>
        /// <param name="rowLabelHeight">number of rows of the cells area to style</param>
        /// <param name="rowOffset">starting row of the column style items</param>
        /// <param name="columnOffset">starting column of the column style items</param>
        public static void InsertColumnLineItemStyleRanges(
            Microsoft.Office.Interop.Excel.Worksheet sheet,
            IStore<AppState> store,
            IEnumerable<RangeProperty> columnLineItemStyleRanges,
            int lineItemDimInColumnIdx,
            List<Dimension> columnDimensions,
            RowColumnLabelSizes labelSizes,
            int rowLabelHeight,
            int rowOffset,
            int columnOffset)
        {
            DevMetricsHelper.DispatchStartMetric("INSERTING_ROW_LINE_ITEM_STYLE_RANGES");

            // The import step is advanced before any styling happens.
            store.Dispatch(ImportActions.NextStepImport(ImportStep.InsertLabels));

            int labelColumnWidth = labelSizes.RowWidth;
            int rowLabelHeader = labelSizes.ColumnHeight;

            foreach (RangeProperty lineStyle in columnLineItemStyleRanges)
            {
                LineItemStyle lineItemStyle = LineItemStyleUtils.FromDorriliaStyle(lineStyle.Style);
                // Inclusive width, e.g. columns 3 to 5 give 3 columns.
                int columnRange = lineStyle.RangeEnd.Column - lineStyle.RangeStart.Column + 1;
                int columnStart = lineStyle.RangeStart.Column;
                int rowStart = lineStyle.RangeStart.Row;
                // Only the header row of the line-item dimension is styled, which sits
                // lineItemDimInColumnIdx rows below the range start.
                ColumnLineItemStyle.ApplyColumnLineItemLabelsStyle(
                    SheetManager.GetRange(
                        sheet,
                        columnStart + columnOffset,
                        rowStart + rowOffset + lineItemDimInColumnIdx,
                        columnRange,
                        1),
                    lineItemStyle);

                // Data cells get the style only when the line-item dimension is the innermost
                // column dimension (or the only one); otherwise a style range would cover several
                // inner columns.
                bool styleLastColumnDimension = lineItemDimInColumnIdx == columnDimensions.Count - 1;
                bool isSingleDimensionNoTime = columnDimensions.Count == 1;

                if (isSingleDimensionNoTime || styleLastColumnDimension)
                {
                    // The cells block is shifted right by the row-label width and down by the
                    // column-label height, and it covers rowLabelHeight rows.
                    ColumnLineItemStyle.ApplyColumnLineItemCellsStyle(
                        SheetManager.GetRange(
                            sheet,
                            columnStart + columnOffset + labelColumnWidth,
                            rowStart + rowOffset + rowLabelHeader,
                            columnRange,
                            rowLabelHeight),
                        lineItemStyle);
                }
            }

            DevMetricsHelper.DispatchEndMetric("INSERTING_ROW_LINE_ITEM_STYLE_RANGES");
        }
    }
}
