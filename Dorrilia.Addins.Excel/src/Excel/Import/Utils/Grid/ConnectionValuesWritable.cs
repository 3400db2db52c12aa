/*
 * Records the InsertWritables import step between a start metric and an end metric. It does not
 * read the ranges or offsets and does not change the sheet.
 */
using System.Collections.Generic;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Dorrilia.Redux;
using Dorrilia.Addins.Excel.States;
using Microsoft.Office.Interop.Excel;
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Import.States;
using Dorrilia.Addins.Excel.Utils;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid
{
    public static class ConnectionValuesWritable
    {
        public static void InsertWritableRanges(Worksheet sheet, IStore<AppState> store,
            List<RangeProperty> writableRanges, int rowOffset, int columnOffset)
        {
            DevMetricsHelper.DispatchStartMetric("INSERT_VALUES_WRITABLE_RANGES");
            store.Dispatch(ImportActions.NextStepImport(ImportStep.InsertWritables));

            DevMetricsHelper.DispatchEndMetric("INSERT_VALUES_WRITABLE_RANGES");
        }
    }
}
