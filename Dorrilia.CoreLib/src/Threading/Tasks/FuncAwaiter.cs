using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Dorrilia.CoreLib.Threading.Tasks
{
    /// <summary>
    /// Function based awaiter
    /// </summary>
    public class FuncAwaiter<T> : IAwaiter<T>, INotifyCompletion, IAwaitable<T>
    {
        private readonly SynchronizationContext context;
        private readonly Task<T> task;

        /// <summary>
        /// Constructor
        /// </summary>
        public FuncAwaiter(Task<T> task)
        {
            this.task = task;
            // Without a current context, continuations go to this thread's dispatcher if it has
            // one, otherwise to the thread pool.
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
        /// Provides the result of function
        /// </summary>
        public T GetResult()
        {
            // Result blocks if needed and wraps failures in AggregateException.
            return task.Result;
        }

        /// <summary>
        /// Completion callback. Posts continuation into the current synchronization context
        /// </summary>
        public void OnCompleted(Action continuation)
        {
            // Always posts through the captured context, even when already on it, once the task
            // has finished.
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
        public IAwaiter<T> GetAwaiter()
        {
            return this;
        }
    }
}
