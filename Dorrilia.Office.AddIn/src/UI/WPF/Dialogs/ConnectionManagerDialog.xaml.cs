/*
 * Hosts the connection list view model in a draggable window whose access column and notice text
 * depend on whether the shared connection helper reports that connections need remapping. The view
 * model lives in a dependency property, passed to the constructor or set later, and each grid
 * selection change hands the grid to the view model's selected-items command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;

using Dorrilia.Office.BusinessLibrary.Helpers;
using Dorrilia.WPF.UI.Views;

using PowerPointConnectionViewModel =
    Dorrilia.Office.AddIn.UI.WPF.ViewModels.ConnectionListViewModel;
using LocalisedResources = Dorrilia.Office.Resources.LocalisedResource;

namespace Dorrilia.Office.AddIn.UI.WPF.Dialogs
{
    /// <summary>
    ///     Interaction logic for ConnectionManagerDialog.xaml
    /// </summary>
    public partial class ConnectionManagerDialog : DorriliaWindow
    {
        public ConnectionManagerDialog()
        {
            InitializeComponent();
            AccessColumn.Visibility = PowerPointConnectionHelper.Instance.NeedsRemapping 
                ? Visibility.Visible : Visibility.Collapsed;
            ctlNotify.MessageText = PowerPointConnectionHelper.Instance.NeedsRemapping ? 
                LocalisedResources.InfoTextConnectionRemap :
                LocalisedResources.ConnectionsInitialMessage;
        }

        public ConnectionManagerDialog(PowerPointConnectionViewModel viewModel)
        {
            // Set before InitializeComponent, so the view model is already in place when the XAML
            // elements are created and bound.
            ConnectionManagerViewModel = viewModel;
            InitializeComponent();
            AccessColumn.Visibility = PowerPointConnectionHelper.Instance.NeedsRemapping 
                ? Visibility.Visible : Visibility.Collapsed;
            ctlNotify.MessageText = PowerPointConnectionHelper.Instance.NeedsRemapping
                ? LocalisedResources.InfoTextConnectionRemap :
                LocalisedResources.ConnectionsInitialMessage;
        }

        /// <summary>
        /// Registered under the wrapper's name, ConnectionManagerViewModel, which XAML bindings
        /// use; the default is null, and the parameterless constructor does not set it.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ConnectionManagerViewModel",
                typeof(PowerPointConnectionViewModel), typeof(ConnectionManagerDialog),
                new UIPropertyMetadata(null));

        public PowerPointConnectionViewModel ConnectionManagerViewModel
        {
            get
            {
                return (PowerPointConnectionViewModel)GetValue(ViewModelProperty);
            }
            set
            {
                SetValue(ViewModelProperty, value);
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the check.
            if (e.ButtonState == MouseButtonState.Pressed) DragMove();
        }

        /// <summary>The view model's commands act on the grid's selected rows.</summary>
        private void ConnectionsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The grid itself, not its selection, is the parameter; with no view model nothing
            // runs.
            ConnectionManagerViewModel?.SelectedItemsCommand.Execute(ConnectionsGrid);
        }
    }
}
