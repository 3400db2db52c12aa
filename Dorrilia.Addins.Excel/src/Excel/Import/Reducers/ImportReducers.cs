/*
 * ImportReducer tracks a synchronisation run. Each handled action builds a new ImportState, and
 * With copies the counters while replacing the step, running, cancelled and first-import values.
 */
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Import.States;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Import.Reducers
{
    public static class ImportReducers
    {
        public static ImportState InitialImportState = new ImportState();

        /// <summary>
        /// A synchronisation starts running, moves through its steps and sheets, and ends or is cancelled.
        /// </summary>
        public static Reducer<ImportState> ImportReducer = (previousState, action) =>
        {
            // A null previous state starts from InitialImportState; unhandled actions return the
            // same instance.
            var s = previousState ?? InitialImportState;
            switch (action)
            {
                case SynchronizeStartAction start:
                    // Takes the new connection list and sets running, leaving the counters to the
                    // constructor's defaults; the previous FirstImport is kept.
                    return new ImportState(start.AllConnections, true, false, step: ImportStep.None, firstImport: s.FirstImport);
                case SynchronizeCurrentAction current:
                    var c = current.QueryContext;
                    return new ImportState(s.AllConnections, s.Running, s.Cancelled, c.ConnectionCount, c.CurrentConnection, c.SheetCount,
                        c.CurrentSheet, c.GlobalCurrentSheet, c.TotalSheets, current.Step, s.FirstImport);
                case StepImport stepImport:
                    return With(s, stepImport.Step, s.Running, s.Cancelled, s.FirstImport);
                case QueryDataSuccessAction success:
                    return With(s, s.Step, s.Running, s.Cancelled, success.FirstImport);
                case SynchronizeCancelAction _:
                    // Running goes false and Cancelled goes true, while the step stays as it was.
                    return With(s, s.Step, false, true, s.FirstImport);
                case SynchronizeEndAction _:
                    // Step becomes Done and running goes false, but Cancelled is kept, so a
                    // cancelled run that then ends reads Done with Cancelled still true.
                    return With(s, ImportStep.Done, false, s.Cancelled, s.FirstImport);
            }
            return s;
        };

        private static ImportState With(ImportState s, ImportStep step, bool running, bool cancelled, bool firstImport) =>
            new ImportState(s.AllConnections, running, cancelled, s.Connections, s.CurrentConnection, s.Sheets, s.CurrentSheet,
                s.GlobalCurrentSheet, s.TotalSheets, step, firstImport);
    }
}
