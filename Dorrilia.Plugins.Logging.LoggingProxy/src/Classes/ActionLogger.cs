/*
 * Runs a delegate between start and completion log entries that share one fresh id, logging and
 * rethrowing any exception raised in between.
 */
using System;
using System.Diagnostics;
using log4net;
using Dorrilia.Plugins.Logging.ProcessMetrics;

namespace Dorrilia.Plugins.Logging.LoggingProxy.Classes
{
    public static class ActionLogger
    {
        public static void LogAction(ILog log, UserActions action, Action fn, string LogHeader)
        {
            var tracker = new Stopwatch();
            var guid = Guid.NewGuid();
            
            try
            {
                log.Info($"{LogHeader}::: Action Started = {action.ToString()}; {guid :N}; ::: @ {DateTime.Now}");

                tracker.Start();
                fn.Invoke();
            }
            catch (Exception e)
            {
                log.Error($"{LogHeader}::: Action Exception =  {action.ToString()}; {guid :N}; ::: Exception: {e}");
                // Rethrows with the original stack trace; the finally block still writes the
                // completion entry, so a failure yields start, exception and completion lines.
                throw;
            }
            finally
            {
                tracker.Stop();
                log.Info($"{LogHeader}::: Action Completed = {action.ToString()}; {guid :N}; ::: @ {tracker.Elapsed}");
            }
        }
    }
}
