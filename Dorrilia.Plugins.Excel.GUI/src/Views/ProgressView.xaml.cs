/*
 * Code-behind for a progress dialog driven by an IProgressViewModel. Binding the view model
 * subscribes to its Complete event and its bring-to-front stream. Loading the window then starts
 * the view model's work on the thread pool, so the view model must be bound before Loaded or
 * nothing starts. When the work completes, the reported RefreshProgressState either closes the
 * dialog with true or moves focus to the next button to press, and Cancel asks the view model to
 * stop and closes with false.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Dorrilia.WPF.UI.Classes;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Views
{
    /// <summary>
    /// Interaction logic for ProgressView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class ProgressView : DorriliaWindow
    {
        private IProgressViewModel _vm;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressView"/> class.
        /// </summary>
        public ProgressView()
        {
            InitializeComponent();
            AutoCloseWindow = false;
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _vm = e.NewValue as IProgressViewModel;

            if (_vm != null)
            {
                _vm.Complete += VM_WriteComplete;
                // Values are observed on the main thread scheduler because they change window
                // state; true restores a minimized window and activates it, and false is ignored.
                _vm.BringToFrontObservableStream.ObserveOn(RxApp.MainThreadScheduler).Subscribe(o =>
                {
                    if (o)
                    {
                        WindowState = WindowState.Normal;
                        Activate();
                    }
                });
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (Owner != null)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                DialogHelper.Center(this);
            }

            if (_vm == null)
            {
                return;
            }

            // Start runs off the UI thread, so Complete can be raised from a worker thread.
            Task.Run(() => _vm.Start());
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            _vm?.Cancel();
            // Setting DialogResult closes a window shown with ShowDialog.
            DialogResult = false;
        }

        private void VM_WriteComplete(object sender, RefreshProgressState refreshProgressState)
        {
            // Invoke moves the work onto the window's thread, and the IsLoaded check skips
            // completions that arrive once the window is no longer loaded.
            this.Dispatcher.Invoke(() =>
            {
                if (IsLoaded)
                {
                    switch (refreshProgressState)
                    {
                        // PageLoaded closes the dialog with true, SourceUDFNotSupported and
                        // ListsProcessed focus the pivot button, and every other state focuses OK.
                        case RefreshProgressState.PageLoaded:
                            DialogResult = true;
                            Close();
                            break;
                        case RefreshProgressState.SourceUDFNotSupported:
                        case RefreshProgressState.ListsProcessed:
                            btnPivot.Focus();
                            break;
                        default:
                            btnOK.Focus();
                            break;
                    }
                }
            });
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Dispatcher.Invoke(() =>
            {
                Close();
            });
        }

        private void PerformPivot_Click(object sender, RoutedEventArgs e)
        {
            // This gives the same true result as OK, so the caller can't tell the two buttons
            // apart by DialogResult.
            DialogResult = true;
            this.Dispatcher.Invoke(() =>
            {
                Close();
            });
        }
    }
}
