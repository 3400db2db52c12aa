/*
 * Runs a caller-supplied action while Excel interactivity is switched off through
 * SynchronizeActions, then always restores it. Errors thrown by the action are caught here, so
 * they never reach the caller. Interactivity is toggled only when the Excel-DNA host exposes an
 * interop Application.
 */
using Microsoft.Office.Interop.Excel;
using log4net;
using System;
using System.Reflection;
using ExcelDna.Integration;

namespace Dorrilia.Addins.Excel.Import.Actions
{
    public static class ExcelInteractivity
    {
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Runs f on the calling thread. It returns normally whether f succeeds, fails or is
        /// cancelled.
        /// </summary>
        public static void Execute(Action f)
        {
            try 
            {
                if (ExcelDnaUtil.Application is Microsoft.Office.Interop.Excel.Application)
                {
                    SynchronizeActions.SetExcelInteractivity(false);
                }
                f();
            } 
            catch (Exception e) 
            {
                // Cancellation counts as a normal exit, so it is swallowed without logging.
                if (!(e is OperationCanceledException))
                {
                    log.Error("An error occured while refreshing connection", e);                   
                }
            } 
            finally 
            {
                // Runs even when f threw. The null-conditional call skips activation when
                // ActiveWindow is null.
                if (ExcelDnaUtil.Application is Microsoft.Office.Interop.Excel.Application xlApp)
                {
                    xlApp.ActiveWindow?.Activate();
                    SynchronizeActions.SetExcelInteractivity(true);
                }
            }
        }
    }
}
