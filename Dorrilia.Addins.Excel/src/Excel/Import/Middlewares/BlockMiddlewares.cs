/*
 * Runs as a Redux middleware that reacts to three import actions and then always passes the action
 * on to next. A successful data query starts block processing on the active Excel application.
 * Each processing-success action is added to the shared RangeBlockProcessor cache. A
 * synchronize-cancel clears that cache, dispatches a report-start metric and cancels the wizard's
 * pending API calls.
 */
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Dorrilia.Addins.Excel.States;
using Microsoft.Office.Interop.Excel;
using Dorrilia.Redux;
using Dorrilia.Redux.DevTools;
using ExcelDna.Integration;
using System.Threading;

namespace Dorrilia.Addins.Excel.Import.Middlewares
{
    public static class BlockMiddlewares
    {
        public static Middleware<AppState> BlockMiddleware = (store) => (next) => (action) =>
        {
            if (action is QueryDataSuccessAction)
            {
                var casted = (QueryDataSuccessAction)action;
                // The token comes from Store.Instance rather than the store argument; with no
                // token source in the wizard, CancellationToken.None is passed, and that
                // processing run cannot be cancelled.
                RangeBlockProcessor.StartBlockProcessing(
                    (Application)ExcelDnaUtil.Application, casted, store, 
                    Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc != null
                        ? Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc.Token
                        : CancellationToken.None, casted.FirstImport);
            }
            if (action is QueryResultProcessingSuccessAction) { RangeBlockProcessor.ProcessingResultCache.Add((QueryResultProcessingSuccessAction)action); };
            if (action is SynchronizeCancelAction)
            {
                RangeBlockProcessor.ProcessingResultCache.Clear();
                store.Dispatch(new ReportMetricActionReportStart());
                // Cancel is skipped once cancellation has already been requested, so a repeated
                // cancel action does not cancel again.
                if (Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc != null
                    && !Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc.IsCancellationRequested)
                {
                    Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc.Cancel(true);
                }
            }
            return next(action);
        };
    }
}
