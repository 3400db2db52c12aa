using System;
using Microsoft.Office.Interop.Excel;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid.Style
{
    /// <summary>
    /// Class that defines styles for cell borders
    /// </summary>
    public static class CellBorderStyle
    {
        /// <summary>
        /// Method that applies given style to all cell borders of a range
        /// </summary>
        /// <param name="range">range</param>
        /// <param name="style">style</param>
        public static void ApplyStyleToAllCellBorders(Range range, XlLineStyle style = XlLineStyle.xlContinuous)
        {
            range.Borders[XlBordersIndex.xlEdgeLeft].LineStyle = style;
            range.Borders[XlBordersIndex.xlEdgeRight].LineStyle = style;
            range.Borders[XlBordersIndex.xlEdgeTop].LineStyle = style;
            range.Borders[XlBordersIndex.xlEdgeBottom].LineStyle = style;
        }
    }
}
