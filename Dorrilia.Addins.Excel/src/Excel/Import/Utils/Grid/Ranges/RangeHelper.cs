using System;
using Microsoft.Office.Interop.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;


namespace Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges
{
    public static class RangeHelper
    {
        /// <summary>
        /// Draws only the outer edges so the range looks like one merged cell without actually
        /// merging it.
        /// </summary>
        public static void ApplyVisualMergeRange(this Range range, XlLineStyle borderStyle = XlLineStyle.xlContinuous)
        {
            // Every border is reset first, so no earlier inner lines stay visible.
            range.Borders.LineStyle = XlLineStyle.xlLineStyleNone;

            range.Borders[XlBordersIndex.xlEdgeLeft].LineStyle = borderStyle;
            range.Borders[XlBordersIndex.xlEdgeRight].LineStyle = borderStyle;
            range.Borders[XlBordersIndex.xlEdgeTop].LineStyle = borderStyle;
            range.Borders[XlBordersIndex.xlEdgeBottom].LineStyle = borderStyle;
            range.Borders[XlBordersIndex.xlInsideHorizontal].LineStyle = XlLineStyle.xlLineStyleNone;
            range.Borders[XlBordersIndex.xlInsideVertical].LineStyle = XlLineStyle.xlLineStyleNone;
        }

        /// <summary>
        /// Converts range.Value2 object to object[,]
        /// </summary>
        /// <param name="range"></param>
        /// <returns>2d object array for range</returns>
        public static object[,] CleanRangeValues(Range range)
        {
            int columnCount = range.Columns.Count;
            int rowCount = range.Rows.Count;
            // For a single cell Value2 is a scalar rather than an array, so the direct cast would
            // fail; it is wrapped in a [1,1] array instead.
            if (columnCount == 1 && rowCount == 1)
            {
                object[,] cell = MonoCellNZBArray();
                cell[1, 1] = range.Value2;
                return cell;
            }
            return (object[,]) range.Value2;
        }

        /// <summary>
        /// Converts range.Formula object to object[,]
        /// </summary>
        /// <param name="range"></param>
        /// <returns>2d object array for range</returns>
        public static object[,] CleanRangeFormula(Range range)
        {
            int columnCount = range.Columns.Count;
            int rowCount = range.Rows.Count;
            if (columnCount == 1 && rowCount == 1)
            {
                // For a single cell Formula is a scalar as well, so it is wrapped in the same way.
                return MonoCellNZBArray(range.Formula);
            }
            return (object[,])range.Formula;
        }

        /// <summary>
        /// Workaround to create a one cell object array [1,1]
        /// Microsoft always starts 2d arrays from [1,1]
        /// </summary>
        /// <param name="value">one cell value</param>
        /// <returns>one cell array [1, 1] NotZeroBased.</returns>
        public static object[,] MonoCellNZBArray(string value = null)
        {
            var LBounds = new int[2] { 1, 1 };
            var UBounds = new int[2] { 1, 1 };
            // The bounds start at 1, so indexes match the range arrays, which are 1-based.
            var myArray = (object[,])Array.CreateInstance(typeof(object), UBounds, LBounds);

            // A null value leaves the one cell null.
            if (value != null) { myArray[1, 1] = value; }

            return myArray;
        }

        /// <summary>
        /// Convert zero based array to not zero based array (start array from [1,1])
        /// </summary>
        /// <param name="data">Zero based array</param>
        /// <returns>NotZeroBased object array</returns>
        public static object[,] GetNzbArray(object[,] data)
        {
            var LBounds = new int[2] { 1, 1 };
            var UBounds = new int[2] { data.GetLength(0), data.GetLength(1) };
            // A 2x3 zero-based array becomes indexes [1..2, 1..3].
            var myArray = (object[,])Array.CreateInstance(typeof(object), UBounds, LBounds);

            for (var i = 0; i < data.GetLength(0); i++)
            {
                for (var j = 0; j < data.GetLength(1); j++)
                {
                    myArray[i + 1, j + 1] = data[i, j];
                }
            }

            return myArray;
        }
    }
}
