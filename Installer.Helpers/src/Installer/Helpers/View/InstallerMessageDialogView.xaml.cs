/*
 * Code-behind for the installer message dialog window. When a view model is assigned as
 * DataContext, the window hands itself to it so the view model's commands can close it by setting
 * DialogResult. The other handlers cover dragging, opening hyperlinks and positioning on load.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using Dorrilia.WPF.UI.Classes;
using Dorrilia.WPF.UI.Views;
using Installer.Helpers.ViewModel;

namespace Installer.Helpers.View
{
    /// <summary>
    /// Interaction logic for InstallerMessageDialogView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class InstallerMessageDialogView : DorriliaWindow
    {
        InstallerMessageDialogViewModel _vm;

        public InstallerMessageDialogView()
        {
            InitializeComponent();
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _vm = e.NewValue as InstallerMessageDialogViewModel;
            // A DataContext of any other type leaves _vm null, and no window reference is handed
            // over.
            if (_vm != null)
                _vm.DialogWindow = this;
        }

        /// <summary>
        /// Allow the window to be draggable by clicking on it's body
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the state check.
            if (e.ButtonState == MouseButtonState.Pressed)
                DragMove();
        }

        /// <summary>
        /// Handle the RequestNavigate event on a hyperlink
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // The event is marked handled so the hyperlink does not also try to navigate by
            // itself.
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
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
