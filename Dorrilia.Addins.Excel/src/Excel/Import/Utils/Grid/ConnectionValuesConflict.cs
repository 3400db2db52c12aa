/*
 * Colours the font of each conflict range indian red, bracketed by start and end metrics. Unlike
 * the value and format writers, it adds no row or column offset, so the range coordinates are used
 * as absolute sheet positions.
 */
using System.Collections.Generic;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Microsoft.Office.Interop.Excel;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using Dorrilia.Redux;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Addins.Excel.Utils;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid
{
    public static class ConnectionValuesConflict
    {
        private static void InsertConflictRanges(Worksheet sheet, IStore<AppState> store,
            List<RangeProperty> conflictRanges)
        {
            DevMetricsHelper.DispatchStartMetric("INSERT_CONFLICT_RANGES");

            // for each conflict range, colour it in sheet
            foreach (var conflictRange in conflictRanges)
            {
                // Width and height are end − start + 1, so a range starting and ending at the same
                // cell covers one cell.
                var range = SheetManager.GetRange(sheet, conflictRange.RangeStart.Column,
                    conflictRange.RangeStart.Row,
                    conflictRange.RangeEnd.Column - conflictRange.RangeStart.Column + 1,
                    conflictRange.RangeEnd.Row - conflictRange.RangeStart.Row + 1);
                range.Font.Color = System.Drawing.Color.IndianRed;
            }

            DevMetricsHelper.DispatchEndMetric("INSERT_CONFLICT_RANGES");
        }
    }
}
