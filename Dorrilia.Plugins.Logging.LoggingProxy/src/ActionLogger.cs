/*
 * Runs a delegate between a start log line and a completion log line that share one random action
 * ID. Any exception is logged and rethrown, and the elapsed time is always recorded.
 */
using System;
using System.Diagnostics;
using log4net;

namespace Dorrilia.Plugins.Logging.LoggingProxy
{
    using Dorrilia.Plugins.Logging.ProcessMetrics;

    public static class ActionLogger
    {
        public static void LogAction(ILog log, UserActions action, Action fn, string LogHeader)
        {
            Stopwatch _timer = new Stopwatch();

            Guid actionId = Guid.NewGuid();

            try
            {
                log.Info($"{LogHeader}::: Action Started = {action.ToString()}; {actionId:N}; ::: @ {DateTime.Now}");

                _timer.Start();

                fn.Invoke();
            }
            catch (Exception e)
            {
                log.Error($"{LogHeader}::: Action Exception =  {action.ToString()}; {actionId:N}; ::: Exception: {e}");

                // The bare throw keeps the original stack trace. The finally block still runs, so
                // a failed action logs both an Exception line and a Completed line. Because the
                // timer only starts after the first Info call, that call is not included in the
                // measured time.
                throw;
            }
            finally
            {
                _timer.Stop();

                log.Info($"{LogHeader}::: Action Completed = {action.ToString()}; {actionId:N}; ::: @ {_timer.Elapsed}");
            }
        }
    }
}
