/*
 * Code-behind for a draggable refresh dialog bound to a RefreshWorkbookViewModel. Binding the view
 * model subscribes to its RefreshComplete event. OK starts the refresh on the thread pool without
 * closing the window, and completion moves focus to the cancel button. Cancel and Close both end
 * the dialog with false, and the list and scroll handlers keep the selected item visible and take
 * over mouse-wheel scrolling.
 */
using System;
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
    /// <summary>
    /// Interaction logic for RefreshWorkbookView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class RefreshWorkbookView : DorriliaWindow
    {
        /// <summary>
        /// Static, so one logger is shared by every instance of this view.
        /// </summary>
        private static ILoggingProxy _log = new LoggingFactory<RefreshWorkbookView>().Create();

        private RefreshWorkbookViewModel _vm;

        /// <summary>
        /// Initializes a new instance of the <see cref="RefreshWorkbookView"/> class.
        /// </summary>
        public RefreshWorkbookView()
        {
            InitializeComponent();
            AutoCloseWindow = false;
        }

        private void DorriliaWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other data context leaves _vm null and subscribes nothing.
            _vm = e.NewValue as RefreshWorkbookViewModel;
            if (_vm == null)
            {
                return;
            }

            _vm.RefreshComplete += VM_RefreshComplete;
        }

        private void VM_RefreshComplete(object sender)
        {
            btnCancel.Focus();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Starts the refresh of the listed sheets; when no refresh view model is bound, it logs and throws.
            if (!(DataContext is RefreshWorkbookViewModel viewModel))
            {
                _log.Error("RefreshWorkbookView.xaml Finish_Click: ViewModel = null");
                throw new NullReferenceException("ViewModel is null");
            }
            // The handler returns without waiting and without setting DialogResult, so the dialog
            // stays open until the user cancels or closes it.
            System.Threading.Tasks.Task.Run(() => viewModel.Start());
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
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
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is ListBox listbox))
            {
                return;
            }

            // Keeps the newly selected item scrolled into view, including selections made from
            // code.
            listbox.ScrollIntoView(listbox.SelectedItem);
        }

        private void ScrollViewerOnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!(sender is ScrollViewer scrollViewer))
            {
                return;
            }

            // Scrolls by the raw wheel delta: at offset 300, a delta of 120 moves to 180 and a
            // delta of -120 moves to 420; marking the event handled stops the ScrollViewer and its
            // children from also handling the wheel.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
