/*
 * Code-behind for a movable dialog whose buttons close it with a dialog result. The view model is
 * cached whenever the data context changes. Finish closes with true only after the nested
 * pivot-and-filter view model validates the connection. Cancel asks the view model to cancel first
 * and then closes with false. On load it resets the cursor, hands its dispatcher to the view model
 * type and centres itself, while button hover picks the cursor from the busy flag.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Dorrilia.WPF.UI.Classes;
using Dorrilia.Plugins.Excel.GUI.Modules;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Views
{
    [ExcludeFromCodeCoverage]
    public partial class CreateConnectionView : DorriliaWindow
    {
        private static readonly ILoggingProxy _log = new LoggingFactory<MessageDialogViewModel>().Create();

        /// <summary>
        /// Cached view model, null until a data context of this type is set, so the handlers that
        /// use it check for null first.
        /// </summary>
        private CreateConnectionViewModel _vm;

        public CreateConnectionView()
        {
            InitializeComponent();
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _vm = DataContext as CreateConnectionViewModel;
        }

        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            // A missing view model is logged and raised as an exception instead of closing the
            // dialog with no result.
            if ( _vm == null || _vm.PivotAndFilterVM == null )
            {
                _log.Error("CreateConnectionView.xaml Finish_Click: ViewModel = null");
                throw new System.NullReferenceException("ViewModel is null");
            }

            // When validation fails the window stays open so the user can correct the input.
            if ( !_vm.PivotAndFilterVM.ValidateConnection() )
            {
                return;
            }

            // For a window shown with ShowDialog, setting DialogResult closes it and returns this
            // value to the caller.
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            _vm?.Cancel();

            DialogResult = false;
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left button is held, hence the state check; it lets
            // the user move the window by dragging this border.
            if ( e.ButtonState == MouseButtonState.Pressed )
            {
                DragMove();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if ( _vm == null || _vm.IsBusy == false)
            {
                Mouse.OverrideCursor = Cursors.Arrow;
            }

            if ( _vm != null )
            {
                // Dispatcher is a static member, so all instances share the value; it is set only
                // once a view model exists.
                CreateConnectionViewModel.Dispatcher = Dispatcher;
            }

            // With an owner the window centres on it; otherwise it falls back to
            // DialogHelper.Center.
            if ( Owner != null )
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                DialogHelper.Center(this);
            }
        }

		private void Button_MouseEnter(object sender, MouseEventArgs e)
		{
			// While busy, hovering a button shows the background-work cursor and leaving it shows
			// the wait cursor; when idle or without a view model, both show the arrow.
			Mouse.OverrideCursor = _vm != null && _vm.IsBusy ? Cursors.AppStarting : Cursors.Arrow;
		}

		private void Button_MouseLeave(object sender, MouseEventArgs e)
		{
			Mouse.OverrideCursor = _vm != null && _vm.IsBusy ? Cursors.Wait : Cursors.Arrow;
		}
	}
}
