/*
 * Code-behind for a draggable time-shift dialog: OK closes it with a true result only when a
 * TimeShiftViewModel is bound, and on load it positions itself against its owner or through
 * DialogHelper.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using Dorrilia.WPF.UI.Classes;
using Dorrilia.Plugins.Excel.GUI.Modules;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Views
{
    /// <summary>
    /// Interaction logic for TimeShiftView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class TimeShiftView : DorriliaWindow
    {
        /// <summary>
        /// Static, so all instances share one logger.
        /// </summary>
        private static ILoggingProxy _log = new LoggingFactory<TimeShiftView>().Create();

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeShiftView"/> class.
        /// </summary>
        public TimeShiftView()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Without a TimeShiftViewModel the handler logs and throws, leaving DialogResult unset
            // and the dialog open.
            if (!(DataContext is TimeShiftViewModel viewModel))
            {
                _log.Error("TimeShiftView.xaml Finish_Click: ViewModel = null");
                throw new NullReferenceException("ViewModel is null");
            }

            // Setting DialogResult to true closes a window shown with ShowDialog and reports
            // acceptance to the caller.
            DialogResult = true;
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
    }
}
