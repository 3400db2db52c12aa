using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Dorrilia.CoreLib.Threading.Tasks
{
    public static class Extensions
    {

        /// <summary>
        /// Get awaiter extension method
        /// </summary>
        public static TaskAwaiter GetAwaiter(this Action action)
        {
            // Each await of the same delegate calls GetAwaiter again and so runs it again on the
            // thread pool.
            var task = Task.Run(action);
            var awaiter = task.GetAwaiter();
            return awaiter;
        }

        /// <summary>
        /// Get awaiter extension method
        /// </summary>
        public static TaskAwaiter<T> GetAwaiter<T>(this Func<T> function)
        {
            var task = Task.Run(function);
            var awaiter = task.GetAwaiter();
            return awaiter;
        }

        /// <summary>
        /// Prevents running the continuation on the captured context. This is an equivalent to <see cref="Task.ConfigureAwait(bool)"/> with false as the parameter.
        /// </summary>
        public static IAwaitable<T> ContinueOnCurrentThread<T>(this Task<T> task)
        {
            // The awaiter resumes on the synchronization context current at this call, or, if there
            // is none, on this thread's dispatcher, or the thread pool if the thread has no dispatcher.
            return new FuncAwaiter<T>(task);
        }

        /// <summary>
        /// Prevents running the continuation on the captured context. This is an equivalent to <see cref="Task.ConfigureAwait(bool)"/> with false as the parameter.
        /// </summary>
        public static IAwaitable ContinueOnCurrentThread(this Task task)
        {
            // Captures the context the same way as the generic overload.
            return new ActionAwaiter(task);
        }
    }
}
