/*
 * Code-behind for the settings dialog, a DorriliaWindow. OK sets DialogResult to true only when
 * the DataContext is a SettingsViewModel. Cancel and Close both end the dialog with false. The
 * window can be dragged by a border and centres itself when it loads.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

using Dorrilia.WPF.UI.Classes;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.Modules;

namespace Dorrilia.Plugins.Excel.GUI.Views
{
    /// <summary>
    ///     Interaction logic for SettingsView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class SettingsView : DorriliaWindow
    {
        /// <summary>
        /// One logger is shared by all SettingsView instances; it is used to record a missing view
        /// model before OK throws.
        /// </summary>
        private static Dorrilia.Plugins.Logging.LoggingProxy.Interfaces.ILoggingProxy _log = new LoggingFactory<SettingsView>().Create();

        public SettingsView()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Any DataContext that is not a SettingsViewModel, including null, is logged and
            // raises an exception, so DialogResult is never set and the dialog stays open.
            if (!(DataContext is SettingsViewModel))
            {
                _log.Error("SettingsView.xaml Finish_Click: ViewModel = null");
                throw new System.NullReferenceException("ViewModel is null");
            }

            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// The Close control gives the same false result as Cancel.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press check keeps DragMove from throwing when no left button is held.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Ensures that the settings window is centered over the program.
        /// </summary>

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Owner != null)
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                DialogHelper.Center(this);
            }
        }
    }
}
