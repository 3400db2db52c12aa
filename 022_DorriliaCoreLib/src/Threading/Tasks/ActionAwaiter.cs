using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Dorrilia.CoreLib.Threading.Tasks
{
    /// <summary>
    /// Action-based awaiter
    /// </summary>
    public class ActionAwaiter : IAwaiter, INotifyCompletion, IAwaitable
    {
        private readonly SynchronizationContext context;
        private readonly Task task;

        /// <summary>
        /// Constructor
        /// </summary>
        public ActionAwaiter(Task task)
        {
            this.task = task;
            // Without a current context, continuations are posted to this thread's dispatcher,
            // which run only while that thread pumps dispatcher messages.
            if (SynchronizationContext.Current == null)
            {
                var dispatcher = Dispatcher.CurrentDispatcher;
                context = new DispatcherSynchronizationContext(dispatcher);
            }
            else
            {
                context = SynchronizationContext.Current;
            }
        }

        /// <summary>
        /// Whether the task is completed or not
        /// </summary>
        public bool IsCompleted => task.IsCompleted;

        /// <summary>
        /// Awaits for task to complete
        /// </summary>
        public void GetResult()
        {
            // Wait rethrows failures wrapped in AggregateException rather than the original
            // exception.
            task.Wait();
        }

        /// <summary>
        /// Completion callback. Posts continuation into the current synchronization context
        /// </summary>
        public void OnCompleted(Action continuation)
        {
            // On the captured context the continuation runs at once, before the task may have
            // finished; GetResult then blocks until it does.
            if (context == SynchronizationContext.Current)
            {
                continuation();
                return;
            }

            // Only a task that ran to completion posts the continuation to the captured context.
            task.ContinueWith(task =>
                {
                    context.Post(_ => continuation(), null);
                },
                TaskContinuationOptions.OnlyOnRanToCompletion)
                .ContinueWith(task =>
                {
                    if (task.Exception != null)
                    {
                        throw task.Exception;
                    }

                }, TaskContinuationOptions.NotOnRanToCompletion);
        }

        /// <inheritdoc/>
        public IAwaiter GetAwaiter()
        {
            return this;
        }
    }
}
