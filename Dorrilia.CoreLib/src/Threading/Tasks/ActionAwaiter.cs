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
            // Without a current context, continuations are posted to this thread's dispatcher
            // if it has one, otherwise to the thread pool.
            if (SynchronizationContext.Current == null)
            {
                var dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
                context = dispatcher != null
                    ? new DispatcherSynchronizationContext(dispatcher)
                    : new SynchronizationContext();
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
            // On the captured context the continuation runs at once if the task has already
            // finished.
            if (task.IsCompleted && context == SynchronizationContext.Current)
            {
                continuation();
                return;
            }

            // Once the task finishes, in any state, the continuation is posted to the captured context.
            task.ContinueWith(task =>
                {
                    context.Post(_ => continuation(), null);
                },
                TaskContinuationOptions.None)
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
