/*
 * Writes the recorded "their" value of every conflict back into the active worksheet when an
 * AcceptTheirAction reaches the middleware. The middleware turns screen updating off around the
 * write, then forwards the action; all other actions go straight to next.
 */
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Import.Conflict;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using Dorrilia.Addins.Excel.States;
using Microsoft.Office.Interop.Excel;
using Dorrilia.Redux;
using ExcelDna.Integration;

namespace Dorrilia.Addins.Excel.Import.Middlewares
{
    public static class ConflictMiddlewares
    {
        public static void AcceptTheir(Application xlApp, IStore<AppState> store)
        {
            var connection = store.GetState().Connection.GetSelectedConnection();
            // With no selected connection, or no conflicts on it, nothing is written.
            if (connection?.Conflicts == null)
            {
                return;
            }
            dynamic workSheet = xlApp.ActiveWorkbook.ActiveSheet;
            // Data rows begin below the page-dimension block. With StartingCell[2] = "5" and two
            // page dimensions, colPos is 4, and the row offset is 5 - 1 + 4 = 8, which is added to
            // each conflict's own row.
            var colPos = 2 + connection.PageDimensions.Count;

            var rowConflictInitialStart = int.Parse(connection.StartingCell[2]) - 1 + colPos;

            var colConflictInitialStart = int.Parse(connection.StartingCell[1]) - 1;
            foreach (var conflictRange in connection.Conflicts)
            {
                // Width and height are inclusive spans: a conflict from column 3 to column 5
                // covers 5 - 3 + 1 = 3 columns.
                dynamic activeSheetManager =
                    SheetManager.GetRange(workSheet,
                        conflictRange.RangeStart.Column + colConflictInitialStart,
                        conflictRange.RangeStart.Row + rowConflictInitialStart,
                        conflictRange.RangeEnd.Column - conflictRange.RangeStart.Column + 1,
                        conflictRange.RangeEnd.Row - conflictRange.RangeStart.Row + 1);

                activeSheetManager.Value2 = conflictRange.Value;
            }
        }

        public static Middleware<AppState> ConflictMiddleware = (store) => (next) => (action) =>
        {
            if (action is AcceptTheirAction)
            {
                var xlApp = ((Application)ExcelDnaUtil.Application);
                xlApp.ScreenUpdating = false;
                AcceptTheir(xlApp, store);
                xlApp.ScreenUpdating = true;
                return next(action);
            }

            return next(action);
        };
    }
}
