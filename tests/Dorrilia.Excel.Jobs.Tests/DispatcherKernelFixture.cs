using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Modules;
using Dorrilia.Spreadsheet.Excel;

namespace Dorrilia.Excel.Jobs.Tests
{
    /// <summary>
    /// Rx's DispatcherScheduler under Mono, whose WindowsBase leaves the Dispatcher.BeginInvoke overload it calls unimplemented: its
    /// work is queued on the same dispatcher, at its priority, through BeginInvoke(DispatcherPriority, Delegate), which Mono implements.
    /// Mono's dispatcher loop ends the process on an exception (.NET's raises Dispatcher.UnhandledException): it is written out instead.
    /// </summary>
    public class MonoDispatcherScheduler : DispatcherScheduler
    {
        public MonoDispatcherScheduler(Dispatcher dispatcher) : base(dispatcher)
        {
        }

        public override IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
        {
            var work = new SingleAssignmentDisposable();
            Dispatcher.BeginInvoke(Priority, new Action(() =>
            {
                try { if (!work.IsDisposed) work.Disposable = action(this, state); }
                catch (Exception e) { Console.WriteLine("! " + e.GetBaseException().Message); }
            }));
            return work;
        }
    }

    /// <summary>
    /// Dorrilia.Plugins.Excel.GUI's DispatcherTaskScheduler under Mono, whose WindowsBase leaves Dispatcher.InvokeAsync(Action) unimplemented and has no
    /// InvokeAsync&lt;T&gt;(Func&lt;T&gt;): these two queue the call on the same dispatcher, at the same (Normal) priority, through
    /// BeginInvoke(DispatcherPriority, Delegate).
    /// </summary>
    public class MonoDispatcherTaskScheduler : DispatcherTaskScheduler, ITaskScheduler
    {
        private readonly Dispatcher _dispatcher;

        public MonoDispatcherTaskScheduler(Dispatcher dispatcher, IScheduler scheduler) : base(dispatcher, scheduler) => _dispatcher = dispatcher;

        public new Task InvokeAsync(Action action) => InvokeAsync(() => { action(); return true; });

        public new Task<T> InvokeAsync<T>(Func<T> func)
        {
            var done = new TaskCompletionSource<T>();
            _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            }));
            return done.Task;
        }
    }

    /// <summary>
    /// The kernel with the Bootstrapper's schedulers on a dispatcher run by an STA thread (Excel's UI thread): DispatcherScheduler as
    /// IScheduler, and Dorrilia.Plugins.Excel.GUI's DispatcherTaskScheduler over it as ITaskScheduler.
    /// </summary>
    public class DispatcherKernelFixture : KernelFixture, IDisposable
    {
        private readonly DispatcherScheduler _dispatcherScheduler = new MonoDispatcherScheduler(StartDispatcher());

        protected override IScheduler UiScheduler => _dispatcherScheduler;

        protected override ITaskScheduler UiTaskScheduler => Ui;

        /// <summary>Runs work on the UI thread, as the ribbon's callbacks and the message handlers run.</summary>
        public MonoDispatcherTaskScheduler Ui => new MonoDispatcherTaskScheduler(_dispatcherScheduler.Dispatcher, _dispatcherScheduler);

        /// <summary>Waits till the UI thread has run what is queued on it (and what that queues in turn).</summary>
        public async Task Idle()
        {
            for (var i = 0; i < 20; i++) await Ui.InvokeAsync(() => { });
        }

        private static Dispatcher StartDispatcher()
        {
            var started = new TaskCompletionSource<Dispatcher>();
            var thread = new Thread(() =>
            {
                started.SetResult(Dispatcher.CurrentDispatcher);
                Dispatcher.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return started.Task.Result;
        }

        /// <summary>The kernel leaves Excel's events as the Bootstrapper's BeginShutdown has it. The dispatcher runs on (a background thread):
        /// Excel, shared by the test classes, still raises events to what else of this kernel handles them.</summary>
        public new void Dispose()
        {
            ExcelModule.TryDisposeSingletons(Kernel);
            base.Dispose();
        }
    }
}
