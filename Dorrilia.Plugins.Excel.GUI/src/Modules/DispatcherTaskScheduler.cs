/*
 * Wraps a WPF Dispatcher and an Rx IScheduler as one ITaskScheduler. Now and each Schedule
 * overload are forwarded unchanged to the scheduler. InvokeAsync queues delegates on the
 * dispatcher and returns the dispatcher operation's Task, so callers can await work done there.
 */
using System;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using System.Windows.Threading;
using Dorrilia.Integrations.Common.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Modules
{
    /// <summary>
    /// Runs work on the UI dispatcher: as an Rx scheduler (through the dispatcher's scheduler) and as
    /// awaitable invocations.
    /// </summary>
    public class DispatcherTaskScheduler : ITaskScheduler
    {
        private readonly Dispatcher _dispatcher;
        private readonly IScheduler _scheduler;

        public DispatcherTaskScheduler(Dispatcher dispatcher, IScheduler scheduler)
        {
            // Both dependencies are required, so a null fails at construction rather than on first
            // use.
            _dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
            _scheduler = scheduler ?? throw new ArgumentNullException(nameof(scheduler));
        }

        public DateTimeOffset Now => _scheduler.Now;

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action) => _scheduler.Schedule(state, action);

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action) => _scheduler.Schedule(state, dueTime, action);

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action) => _scheduler.Schedule(state, dueTime, action);

        /// <summary>
        /// The returned Task completes after the dispatcher has run the action.
        /// </summary>
        public Task InvokeAsync(Action action) => _dispatcher.InvokeAsync(action).Task;

        /// <summary>
        /// Same as above, with the function's result as the Task's value.
        /// </summary>
        public Task<T> InvokeAsync<T>(Func<T> func) => _dispatcher.InvokeAsync(func).Task;
    }
}
