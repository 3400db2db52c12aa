/*
 * Runs a job on the calling thread while a progress dialog lives on its own STA thread with its
 * own dispatcher loop. The constructor starts that thread and then runs the job itself, so
 * creating an instance blocks until the work ends. DoWork waits for the dialog to exist, calls
 * PreWorkMethod, makes sure the dialog is shown, and hands the dialog to the job. It then always
 * calls PostWorkMethod and closes the dialog, and closing shuts down the dialog thread's
 * dispatcher. Subclasses hook into the two virtual methods.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using Dorrilia.Office.AddIn.Views;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.PPTX.Modules;

namespace Dorrilia.Office.AddIn.UI.WPF.Helpers
{
    public class ProgressWorker
    {
        protected static ILoggingProxy _log = new LoggingFactory<ProgressWorker>().Create();
        
        private ProgressDialog _progressDialog;
        private Thread progressThread;
        private Action<ProgressDialog> _doWorkMethod;
        private Action _workCompleted;

        public ProgressWorker(Action<ProgressDialog> doWorkMethod, string progressBarTitle, string progressBarMessage, bool showCancel, ThreadPriority threadPriority = ThreadPriority.Normal, Action workCompleted = null)
        {
            _doWorkMethod = doWorkMethod;
            _workCompleted = workCompleted;

            // Runs on the new thread. The dispatcher synchronization context routes async
            // continuations there to this thread's dispatcher. Dispatcher.Run keeps the dialog
            // responsive until it is shut down.
            progressThread = new Thread(new ThreadStart(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));
                _progressDialog = new ProgressDialog(progressBarTitle, progressBarMessage);
                _progressDialog.progressBar.Minimum = 0.0;
                _progressDialog.progressBar.Maximum = 100.0;
                _progressDialog.ShowCancel = showCancel;

                // The handler runs on the dialog thread, so Dispatcher.CurrentDispatcher here is
                // that thread's dispatcher. Shutting it down lets Dispatcher.Run return and the
                // thread end.
                _progressDialog.Closed += (s, e) => {
                    Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                };

                _progressDialog.Show();
                Dispatcher.Run();
            }));

            progressThread.Priority = threadPriority;
            progressThread.Name = $"Thread: {progressBarTitle}";
            // WPF windows need an STA thread, and the apartment state must be set before Start.
            progressThread.SetApartmentState(ApartmentState.STA);
            progressThread.Start();
            
            DoWork();
        }

        private void DoWork()
        {
            // Polls in 5 ms steps because _progressDialog is assigned on the other thread after
            // that thread starts.
            while (_progressDialog == null)
            {
                Thread.Sleep(5);
            }

            try
            {
                PreWorkMethod();

                // DoWork runs on the constructing thread, not the dialog thread, so CheckAccess is
                // false here. The Invoke branch, with its 5-second timeout, does the showing.
                if (_progressDialog.Dispatcher.CheckAccess())
                {
                    if (!_progressDialog.IsVisible)
                    {
                        _progressDialog.Show();
                    }
                }
                else
                {
                    _progressDialog.Dispatcher.Invoke(DispatcherPriority.Normal, new TimeSpan(0, 0, 5), new Action(() =>
                    {
                        if (!_progressDialog.IsVisible)
                        {
                            _progressDialog.Show();
                            
                        }
                    }));
                }
                _doWorkMethod(_progressDialog);
            }
            finally
            {
                // Runs even when PreWorkMethod or the work throws. The exception then leaves the
                // constructor and skips the completion callback.
                PostWorkMethod();
                // Close must run on the dialog's own thread, so it is sent through that dialog's
                // dispatcher.
                _progressDialog.Dispatcher.Invoke(new Action(() => _progressDialog.Close()));
            }

            if (_workCompleted != null)
            {
                _workCompleted();
            }
        }

        /// <summary>
        /// Hook that runs on the calling thread before the dialog is shown and the job starts. It
        /// is empty by default.
        /// </summary>
        protected virtual void PreWorkMethod()
        {

        }

        /// <summary>
        /// Hook that runs inside the finally block, before the dialog is closed, even when the job
        /// throws.
        /// </summary>
        protected virtual void PostWorkMethod()
        {

        }
    }
}
