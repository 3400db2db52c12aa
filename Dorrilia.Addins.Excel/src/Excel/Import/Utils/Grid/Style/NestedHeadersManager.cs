/*
 * Draws grouped, merged-looking header labels over an imported grid, first for the row labels and
 * then for the column labels. Each label array is walked one level at a time, and runs of
 * consecutive identical labels are found. Each run gets ApplyVisualMergeRange and is coloured so
 * its text shows only once. Both passes use the same rule for which cells count as labels, and
 * they differ only in orientation. Metrics are dispatched around the whole operation.
 */
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using Dorrilia.Addins.Excel.Utils;
using log4net;
using Microsoft.Office.Interop.Excel;
using System;
using System.Drawing;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid.Style
{
    public static class NestedHeadersManager
    {
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A cell counts as a real label only if its text is a formula of the form =CHOOSE(2,
        /// "digits", "text"), matched case-insensitively. Null or any other content counts as a
        /// missing cell.
        /// </summary>
        private static Regex ReferencePattern = new Regex("=CHOOSE\\(2, \\\"\\d+\\\", \\\"[^\\\"]+\\\"\\)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public static void DrawNestedDimensions(ConnectionWorker conWorker, GridWorker gridWorker, global::Dorrilia.Redux.IStore<global::Dorrilia.Addins.Excel.States.AppState> store)
        {
            DevMetricsHelper.DispatchStartMetric("RENDER_NESTED_LABELS");
            Worksheet sheet = conWorker.Sheet;
            // Subtracting one turns a 1-based position into an offset. For example, a column label
            // range starting at column 3 gives 2, so the first label (counter 1) lands back on
            // column 3.
            int colOffset = gridWorker.ColumnLabelRange.Column - 1;
            int rowOffset = gridWorker.RowLabelRange.Row - 1;

            try
            {
                // Rows are drawn before columns, and each pass pairs a range-derived offset along
                // its labels with the connection worker's offset for the level axis.
                RenderNestedRows(sheet, rowOffset, conWorker.ColumnOffset, gridWorker.RowLabelRangeValue, gridWorker.RowColumnLabelSizes.ColumnHeight);
                RenderNestedColumns(sheet, conWorker.RowOffset, colOffset, gridWorker.ColumnLabelRangeValue, gridWorker.RowColumnLabelSizes.RowWidth);
            }
            catch (Exception e)
            {
                // A failure in either pass is logged with a fixed message and stops the remaining
                // styling, but the end metric below is still dispatched.
                log.Error("An error occured while redrawing merged cell headers");
            }
            DevMetricsHelper.DispatchEndMetric("RENDER_NESTED_LABELS");
        }

        /// <summary>
        /// Each row of the 1-based columnLabels array is one header level. Counter marks the first
        /// column of the open run, and missingCells counts non-label cells seen since that run
        /// started.
        /// </summary>
        private static void RenderNestedColumns(Worksheet sheet, int rowOffset, int columnOffset, object[,] columnLabels, int rowLabelWidth)
        {
            int missingCells = 0;
            string prevName = (string)(columnLabels[1, 1]);

            for (int i = 1; i <= columnLabels.GetLength(0); i++)
            {
                int counter = 1;
                missingCells = 0;
                // Starting prevName at the level's first cell means that cell never closes a run
                // by itself.
                prevName = (string)(columnLabels[i, 1]);
                for (int j = 1; j <= columnLabels.GetLength(1); j++)
                {
                    string currName = (string)columnLabels[i, j];
                    if (currName == null || !ReferencePattern.IsMatch(currName))
                    {
                        missingCells++;
                        prevName = currName;
                    }
                    else if (currName != prevName)
                    {
                        // With labels A, A, B, the run closes at j=3 with mergeCount = 3 - 0 - 1 =
                        // 2, covering both A cells. With A, null, B, the null cell is left out: 3
                        // - 1 - 1 = 1.
                        int mergeCount = j - missingCells - counter;
                        Range mergeRange = SheetManager.GetRange(sheet, columnOffset + counter, rowOffset + i, mergeCount, 1);
                        mergeRange.ApplyVisualMergeRange(XlLineStyle.xlContinuous);

                        if (mergeCount > 1)
                        {
                            // Whitening the whole span and then blackening its first cell leaves
                            // the repeated label visible only once per span.
                            mergeRange.Font.Color = Color.White;
                            SheetManager.GetRange(sheet, columnOffset + counter, rowOffset + i, 1, 1).Font.Color = Color.Black;
                        }
                        else if (mergeRange != null)
                        {
                            mergeRange.Font.Color = Color.Black;
                        }
                        // The next run starts at the label that differed, and the missing-cell
                        // count restarts from zero.
                        counter = j;
                        prevName = currName;
                        missingCells = 0;
                    }

                }

                // After the walk, the last run is still open. It spans from counter to the final
                // column, including any trailing non-label cells. For example, 5 columns with
                // counter 4 give a width of 5 + 1 - 4 = 2.
                var emptyRange = SheetManager.GetRange(sheet, columnOffset + counter, rowOffset + i, columnLabels.GetLength(1) + 1 - counter, 1);
                emptyRange.ApplyVisualMergeRange(XlLineStyle.xlContinuous);
                if (columnLabels.GetLength(1) + 1 - counter > 1)
                {
                    emptyRange.Font.Color = Color.White;
                    SheetManager.GetRange(sheet, columnOffset + counter, rowOffset + i, 1, 1).Font.Color = Color.Black;
                }
                else if (emptyRange != null)
                {
                    emptyRange.Font.Color = Color.Black;
                }
            }
        }

        /// <summary>
        /// This is the transposed form of RenderNestedColumns. Each column of rowLabels is one
        /// level, runs are found going down the rows, and every styled range is one column wide.
        /// </summary>
        private static void RenderNestedRows(Worksheet sheet, int rowOffset, int columnOffset, object[,] rowLabels, int columnLabelHeigth)
        {
            int missingCells = 0;
            // missingCells and prevName are declared outside the level loop and reset at the start
            // of each level column.
            string prevName = (string)(rowLabels[1, 1]);

            for (int i = 1; i <= rowLabels.GetLength(1); i++)
            {
                int counter = 1;
                missingCells = 0;
                prevName = (string)(rowLabels[1, i]);
                for (int j = 1; j <= rowLabels.GetLength(0); j++)
                {
                    string currName = (string)rowLabels[j, i];
                    if (currName == null || !ReferencePattern.IsMatch(currName))
                    {
                        missingCells++;
                        prevName = currName;
                    }
                    else if (currName != prevName)
                    {
                        // The arithmetic is the same as for columns: the difference j - counter,
                        // minus the non-label cells seen since the run began, gives the number of
                        // rows in the span.
                        int mergeCount = j - missingCells - counter;
                        Range mergeRange = SheetManager.GetRange(sheet, columnOffset + i, rowOffset + counter, 1, mergeCount);
                        mergeRange.ApplyVisualMergeRange(XlLineStyle.xlContinuous);
                        if (mergeCount > 1)
                        {
                            mergeRange.Font.Color = Color.White;
                            SheetManager.GetRange(sheet, columnOffset + i, rowOffset + counter, 1, 1).Font.Color = Color.Black;
                        }
                        else if (mergeRange != null)
                        {
                            mergeRange.Font.Color = Color.Black;
                        }
                        counter = j;
                        prevName = currName;
                        missingCells = 0;
                    }

                }
                // This closes the level's final run, from counter down to the last row of
                // rowLabels.
                var emptyRange = SheetManager.GetRange(sheet, columnOffset + i, rowOffset + counter, 1, rowLabels.GetLength(0) + 1 - counter);
                emptyRange.ApplyVisualMergeRange(XlLineStyle.xlContinuous);
                if (rowLabels.GetLength(0) + 1 - counter > 1)
                {
                    emptyRange.Font.Color = Color.White;
                    SheetManager.GetRange(sheet, columnOffset + i, rowOffset + counter, 1, 1).Font.Color = Color.Black;
                }
                else if (emptyRange != null)
                {
                    emptyRange.Font.Color = Color.Black;
                }
            }
        }
    }
}
