/*
 * Applies number formats to value blocks, using the same offset geometry as the value writer,
 * after recording the InsertFormats import step. Ranges whose Type FormattingHelper classifies as
 * text-specific are skipped, so their cells keep whatever format they already had.
 */
using System.Collections.Generic;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Microsoft.Office.Interop.Excel;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Format;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using Dorrilia.Redux;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Import.States;
using Dorrilia.Addins.Excel.Utils;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid
{
    public static class ConnectionValuesFormat
    {
        public static void InsertFormatRanges(Worksheet sheet, IStore<AppState> store, List<RangeProperty> formatRanges,
            int rowOffset, int columnOffset)
        {
            DevMetricsHelper.DispatchStartMetric("INSERT_VALUES_FORMAT_RANGES");
            store.Dispatch(ImportActions.NextStepImport(ImportStep.InsertFormats));

            // for each format range, apply its number format in sheet
            foreach (var formatRange in formatRanges)
            {
                // Example: start (column 1, row 1), end (column 1, row 4), with both offsets 2,
                // gives a block 1 wide and 4 tall at column 3, row 3.
                var range = SheetManager.GetRange(sheet, formatRange.RangeStart.Column + columnOffset,
                    formatRange.RangeStart.Row + rowOffset,
                    formatRange.RangeEnd.Column - formatRange.RangeStart.Column + 1,
                    formatRange.RangeEnd.Row - formatRange.RangeStart.Row + 1);

                // The range is still resolved for text-specific types; only the format assignment
                // is skipped.
                if (!FormattingHelper.IsTextSpecificFormat(formatRange.Type))
                {
                    range.NumberFormat = formatRange.Format;
                }
            }

            DevMetricsHelper.DispatchEndMetric("INSERT_VALUES_FORMAT_RANGES");
        }
    }
}
