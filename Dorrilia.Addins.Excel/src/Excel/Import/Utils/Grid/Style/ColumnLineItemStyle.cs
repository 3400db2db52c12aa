/*
 * Applies line-item styles to a column's label range and to its cell range through the Excel
 * interop object model. Labels are reset or made bold depending on the style. Cells get left and
 * right borders on each visible column, with the line kind chosen by the style.
 */
using Dorrilia.Addins.Excel.Import.Utils.Api;
using Microsoft.Office.Interop.Excel;
using System;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid.Style
{
    /// <summary>
    /// Class that defines styles for column lineitems
    /// </summary>
    public static class ColumnLineItemStyle
    {
        /// <summary>
        /// Method that applies given style to column lineitem's heading range
        /// </summary>
        /// <param name="range">range</param>
        /// <param name="style">style</param>
        public static void ApplyColumnLineItemLabelsStyle(Range range, LineItemStyle style)
        {
            // Only Normal clears earlier formatting. The heading styles add bold without resetting
            // indent, italics or borders, and any other style leaves the range unchanged.
            switch(style)
            {
                case LineItemStyle.Normal:
                    range.IndentLevel = 0;
                    range.Font.Bold = false;
                    range.Font.Italic = false;
                    range.Borders.LineStyle = XlLineStyle.xlLineStyleNone;
                    break;
                case LineItemStyle.Heading1:
                case LineItemStyle.Heading2:
                case LineItemStyle.Heading3:
                    range.Font.Bold = true;
                    break;
            }
        }

        /// <summary>
        /// Method that applies given style to column lineitem's cell range
        /// </summary>
        /// <param name="range">range</param>
        /// <param name="style">style</param>
        public static void ApplyColumnLineItemCellsStyle(Range range, LineItemStyle style)
        {
            int colCount = range.Columns.Count;
            // Interop column collections are 1-based, so the loop runs from 1 to Count inclusive.
            for (int col = 1; col <= colCount; col++)
            {
                // Hidden columns are skipped and keep whatever borders they already had.
                if (range.Columns[col].Hidden)
                    continue;

                switch (style)
                {
                    case LineItemStyle.None:
                        // Inside the switch, continue moves to the next column of the outer loop.
                        continue;
                    case LineItemStyle.Summary1:
                        // Summary1 draws double vertical lines on both sides of each visible
                        // column. Summary2 and every other style except None draw single
                        // continuous lines.
                        range.Columns[col].Borders[XlBordersIndex.xlEdgeLeft].LineStyle = XlLineStyle.xlDouble;
                        range.Columns[col].Borders[XlBordersIndex.xlEdgeRight].LineStyle = XlLineStyle.xlDouble;
                        continue;
                    case LineItemStyle.Summary2:
                        range.Columns[col].Borders[XlBordersIndex.xlEdgeLeft].LineStyle = XlLineStyle.xlContinuous;
                        range.Columns[col].Borders[XlBordersIndex.xlEdgeRight].LineStyle = XlLineStyle.xlContinuous;
                        continue;
                    default:
                        range.Columns[col].Borders[XlBordersIndex.xlEdgeLeft].LineStyle = XlLineStyle.xlContinuous;
                        range.Columns[col].Borders[XlBordersIndex.xlEdgeRight].LineStyle = XlLineStyle.xlContinuous;
                        continue;
                }
            }

        }
    }
}
