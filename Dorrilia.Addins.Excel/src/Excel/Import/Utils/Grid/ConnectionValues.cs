/*
 * Writes value blocks into the sheet, one Value2 assignment per range, shifted by the grid's row
 * and column offsets. InsertValueRanges records the InsertValues import step and brackets the
 * writes with start and end metrics. InsertValueRangesWithoutMetric does the same writes with no
 * store dispatch and no metrics.
 */
using System.Collections.Generic;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Dorrilia.Redux;
using Dorrilia.Addins.Excel.States;
using Microsoft.Office.Interop.Excel;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Import.States;
using Dorrilia.Addins.Excel.Utils;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid
{
    public static class ConnectionValues
    {
        public static void InsertValueRanges(Worksheet sheet, IStore<AppState> store, List<RangeProperty> valueRanges,
            int rowOffset, int columnOffset)
        {
            DevMetricsHelper.DispatchStartMetric("INSERT_VALUES_RANGES");
            store.Dispatch(ImportActions.NextStepImport(ImportStep.InsertValues));

            // for each value range, insert in sheet
            foreach (var valueRange in valueRanges)
            {
                // Example: start (column 2, row 3), end (column 4, row 3), rowOffset 5 and
                // columnOffset 1 place a block 3 wide and 1 tall at column 3, row 8.
                var range = SheetManager.GetRange(sheet, valueRange.RangeStart.Column + columnOffset,
                    valueRange.RangeStart.Row + rowOffset,
                    valueRange.RangeEnd.Column - valueRange.RangeStart.Column + 1,
                    valueRange.RangeEnd.Row - valueRange.RangeStart.Row + 1);
                // Assigning the array to Value2 writes the whole block in one call rather than
                // cell by cell; its shape should match the block's rows and columns.
                range.Value2 = valueRange.Value;
            }

            DevMetricsHelper.DispatchEndMetric("INSERT_VALUES_RANGES");
        }

        /// <summary>
        /// Uses the same geometry as InsertValueRanges, but neither records the import step nor
        /// emits metrics.
        /// </summary>
        public static void InsertValueRangesWithoutMetric(Worksheet sheet, IStore<AppState> store, List<RangeProperty> valueRanges,
            int rowOffset, int columnOffset)
        {
            // for each value range, insert in sheet
            foreach (var valueRange in valueRanges)
            {
                var range = SheetManager.GetRange(sheet, valueRange.RangeStart.Column + columnOffset,
                    valueRange.RangeStart.Row + rowOffset,
                    valueRange.RangeEnd.Column - valueRange.RangeStart.Column + 1,
                    valueRange.RangeEnd.Row - valueRange.RangeStart.Row + 1);
                range.Value2 = valueRange.Value;
            }
        }
    }
}
