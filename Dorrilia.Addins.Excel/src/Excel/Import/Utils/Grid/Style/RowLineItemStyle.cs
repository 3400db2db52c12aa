/*
 * Formats an imported grid row according to its LineItemStyle, in two separate passes. One pass
 * formats the label cells with indent, bold, italic and alignment. The other formats the data
 * cells with row height or borders. Styles that none of the switch cases name leave the range as
 * it was.
 */
using System;
using Dorrilia.Addins.Excel.Import.Utils.Api;
using Microsoft.Office.Interop.Excel;
using XlColorIndex = Microsoft.Office.Interop.Excel.XlColorIndex;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid.Style
{
    public static class RowLineItemStyle
    {
        /// <summary>
        /// Indent follows depth: headings and summaries use 0, 1 or 2, and Normal uses 3. The
        /// heading and summary cases only add formatting, so properties they don't set keep their
        /// earlier values. Normal explicitly clears bold, italic and borders.
        /// </summary>
        public static void ApplyRowLineItemLabelsStyle(Range range, LineItemStyle style)
        {
            switch (style)
            {
                case LineItemStyle.Heading1:
                    range.IndentLevel = 0;
                    range.Font.Bold = true;
                    range.VerticalAlignment = XlVAlign.xlVAlignBottom;
                    break;
                
                case LineItemStyle.Heading2:
                    range.IndentLevel = 1;
                    break;
                
                case LineItemStyle.Heading3:
                    range.IndentLevel = 2;
                    range.Font.Italic = true;
                    break;
                
                case LineItemStyle.Summary1:
                    range.IndentLevel = 0;
                    range.Font.Bold = true;
                    break;
                
                case LineItemStyle.Summary2:
                    range.IndentLevel = 1;
                    range.Font.Bold = true;
                    break;
                
                case LineItemStyle.Summary3:
                    range.IndentLevel = 2;
                    range.Font.Bold = true;
                    break;
                
                case LineItemStyle.Normal:
                    range.IndentLevel = 3;
                    range.Font.Bold = false;
                    range.Font.Italic = false;
                    range.Borders.LineStyle = XlLineStyle.xlLineStyleNone;
                    break;
            }
        }

        public static void ApplyRowLineItemCellsStyle(Range range, LineItemStyle style)
        {
            // Rows are visited one by one so borders and alignment apply per row. The heading
            // cases set the height on range.EntireRow on every pass, which gives the same result
            // as setting it once.
            var rowCount = range.Rows.Count;
            for (var rowIndex = 1; rowIndex <= rowCount; rowIndex++)
            {
                var currentRowRange = range.Rows[rowIndex, Type.Missing];
                // A row that comes back null is skipped, and no styling is applied to it.
                if (currentRowRange == null) continue;
                switch (style)
                {
                    case LineItemStyle.Heading1:
                        range.EntireRow.RowHeight = 22;
                        break;
                    
                    case LineItemStyle.Heading2:
                        range.EntireRow.RowHeight = 20;
                        break;
                    
                    case LineItemStyle.Heading3:
                        range.EntireRow.RowHeight = 19;
                        break;
                    
                    case LineItemStyle.Summary1:
                        // Summary1 gets double top and bottom edges and centred text, Summary2 and
                        // Summary3 get only a continuous bottom edge, and Normal changes nothing
                        // here.
                        currentRowRange.Borders[XlBordersIndex.xlEdgeTop].LineStyle = XlLineStyle.xlDouble;
                        currentRowRange.Borders[XlBordersIndex.xlEdgeBottom].LineStyle = XlLineStyle.xlDouble;
                        currentRowRange.VerticalAlignment = XlVAlign.xlVAlignCenter;
                        break;
                    
                    case LineItemStyle.Summary2:
                    case LineItemStyle.Summary3:
                        currentRowRange.Borders[XlBordersIndex.xlEdgeBottom].LineStyle = XlLineStyle.xlContinuous;
                        break;
                }
            }
        }
    }
}
