/*
 * Runs asynchronous work synchronously by starting it on a new thread and blocking the caller with
 * Join until that thread ends. AsyncToSync waits for a Task, and ToList collects every element of
 * an observable. Any exception on the worker is logged and stored, then logged again and rethrown
 * on the calling thread. The work starts on a thread with no synchronisation context, so its
 * awaits resume on the thread pool instead of on the caller's blocked thread.
 */
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.PPTX.Modules;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrilia.Authentication.Classes
{
    public static class ThreadResolver
    {
        static readonly ILoggingProxy _log = new LoggingFactory<LoggingProxy>().Create();

        public static void AsyncToSync(Func<Task> asyncAction)
        {
            Exception rethrow = null;

            var t = new Thread(() =>
            {
                try
                {
                    Task task = asyncAction();
                    // A task that is already faulted when it is returned throws its
                    // AggregateException at once.
                    if (task.Exception != null)
                        throw task.Exception; //no need for subsequient wait. task is already executed.
                    // Wait rethrows a fault as an AggregateException, which the catch below
                    // captures.
                    task.Wait();
                    if (task.Exception != null)
                        throw task.Exception;
                }
                catch (Exception ex)
                {
                    _log.Error($"ThreadResolver AsyncToSync bubble: {ex.Message}");
                    // The exception is captured rather than left unhandled, because an unhandled
                    // exception on this worker thread would end the process.
                    rethrow = ex;
                }
            });

            t.Start();
            t.Join();

            if (rethrow != null)
            {
                _log.Error($"ThreadResolver AsyncToSync rethrow: {rethrow.Message}");
                throw rethrow;
            }
        }

        public static IList<T> ToList<T>(IObservable<T> observable)
        {
            Exception rethrow = null;

            IList<T> results = null;

            var t = new Thread(() =>
            {
                try
                {
                    // The task completes only when the observable completes. An empty sequence
                    // gives an empty list, and a sequence that never completes keeps both threads
                    // blocked.
                    Task<IList<T>> task = observable.ToList().ToTask();
                    if (task.Exception != null)
                        throw task.Exception; //no need for subsequient wait. task is already executed.
                    task.Wait();
                    if (task.Exception != null)
                        throw task.Exception;
                    
                    results = task.Result;
                }
                catch (Exception ex)
                {
                    _log.Error($"ThreadResolver ToList bubble: {ex.Message}");
                    rethrow = ex;
                }
            });

            t.Start();
            t.Join();

            if (rethrow != null)
            {
                _log.Error($"ThreadResolver AsyncToSync rethrow: {rethrow.Message}");
                throw rethrow;
            }

            // results is null only when an exception was captured, and that case throws above, so
            // any value returned here is the list.
            return results;
        }
    }
}
