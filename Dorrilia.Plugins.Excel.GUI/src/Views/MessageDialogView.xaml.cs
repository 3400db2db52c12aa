/*
 * Code-behind for a draggable message dialog: when a MessageDialogViewModel becomes its data
 * context it hands the view model a reference to this window, dragging the border moves it, links
 * open outside the dialog, and on load it positions itself against its owner or through
 * DialogHelper.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Dorrilia.WPF.UI.Classes;
using Dorrilia.Plugins.Excel.GUI.ViewModels;

namespace Dorrilia.Plugins.Excel.GUI.Views
{
    /// <summary>
    /// Interaction logic for MessageDialogView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class MessageDialogView : DorriliaWindow
    {
        private MessageDialogViewModel _vm;

        public MessageDialogView()
        {
            InitializeComponent();
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other data context leaves _vm null and the window reference unset.
            _vm = e.NewValue as MessageDialogViewModel;
            if (_vm != null)
            {
                _vm.DialogWindow = this;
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
            // The link's absolute URI goes to Process.Start, and marking the event handled keeps
            // the Hyperlink from navigating on its own.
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
    }
}
