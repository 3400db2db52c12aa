/*
 * Code-behind for the wizard's connect page, which lets the user pick a workspace, then a model,
 * then a module. State changes for the Dorrilia, Wizard and Ui slices pass through ConnectSelector
 * into Apply, which redraws the workspace list, spinners and the two filterable tables. User
 * selections dispatch a cascade of actions: a workspace loads models, a model loads modules, and a
 * module loads its details and dimensions before it is marked selected. Filter edits go back to
 * the store. The store subscription lives until the page unloads. ImageConverter supplies the same
 * details image whatever value it is given.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Dorrilia.Addins.Excel;
using Dorrilia.Addins.Excel.Dorrilia;
using Dorrilia.Addins.Excel.Dorrilia.Actions;
using Dorrilia.Addins.Excel.Components.Model;
using Dorrilia.Addins.Excel.Connection.Wizard.Connect;
using Dorrilia.Addins.Excel.Models;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Addins.Excel.Utils;
using Dorrilia.Addins.UI.Components.ReduxFilterableTable;

namespace Dorrilia.Addins.UI.Connection.Wizard.Connect
{
    public partial class ConnectView
    {
        /// <summary>
        /// Created in the constructor and disposed in Page_Unloaded.
        /// </summary>
        private readonly IDisposable _subscription;

        /// <summary>
        /// Shared brush for the numeric count suffix appended to the workspaces label.
        /// </summary>
        public static System.Windows.Media.SolidColorBrush CountColor = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFromString("#348AE1");
        public ConnectView()
        {
            InitializeComponent();
            Unloaded += Page_Unloaded;

            // The key covers only the Dorrilia, Wizard and Ui slices, so changes elsewhere in the
            // store do not rebuild this page.
            _subscription = Store.Instance
                .DistinctUntilChanged(state => new { state.Dorrilia, state.Wizard, state.Ui })
                .Select(state => ConnectSelectors.ConnectSelector(state))
                .Subscribe(Apply);
        }

        /// <summary>
        /// Dispatcher.Invoke runs the update on the UI thread, whichever thread the store emits on.
        /// </summary>
        public void Apply(ConnectViewModel viewModel)
        {
            Dispatcher.Invoke(() =>
            {
                workspaces.ItemsSource = viewModel.Workspaces;
                // count is null when Workspaces is null. With null, `count < 1` is false, giving
                // "Workspaces ()". The regex strips "()" to leave "Workspaces ", and no run is
                // added. With 0 the label stays "Workspaces". With 3 the label becomes "Workspaces
                // " and a blue "(3)" run is appended.
                int? count = viewModel.Workspaces?.Count;
                string label = count < 1 ? "Workspaces" : $"Workspaces ({count})";
                var matches = System.Text.RegularExpressions.Regex.Match(label, @"\(([^)]*)\)");
                string coutString = matches.Value;
                // Assigning Text replaces earlier inlines, so repeated Apply calls do not pile up
                // count runs.
                WorkspacesLabel.Text = !string.IsNullOrEmpty(coutString) ? label.Replace(coutString, "") : label;
                if (count > 0)
                {
                    WorkspacesLabel.Inlines.Add(new Run(coutString) { Foreground = CountColor });
                }

                workspaces.IsEnabled = viewModel.WorkspacesEnabled;
                workspaces.SelectedItem = viewModel.SelectedWorkspace;
                // Null-conditional indexing leaves the content null when StartingCell is null.
                StartingCell.Content = viewModel.StartingCell?[0];
                StartingCell.IsEnabled = false;

                ModelsTable.Visibility = viewModel.ModelsEnabled ? Visibility.Visible : Visibility.Hidden;
                ModulesTable.Visibility = viewModel.ModulesEnabled ? Visibility.Visible : Visibility.Hidden;
                WorkspaceSpinner.Visibility = viewModel.WorskpaceSpinnerVisible ? Visibility.Visible : Visibility.Hidden;
                ModelsTable.Spinner.Visibility = viewModel.ModelSpinnerVisible ? Visibility.Visible : Visibility.Hidden;
                ModulesTable.Spinner.Visibility = viewModel.ModuleSpinnerVisible ? Visibility.Visible : Visibility.Hidden;
                // Each Apply builds new table view models, and a table gets null when its list is
                // null.
                ModelsTable.ViewModel = viewModel.Models != null ? CreateFilterableTableViewModel(viewModel.Models, viewModel.SelectedModel, "Models", "Status", string.Empty, viewModel.FilterModels) : null;
                ModulesTable.ViewModel = viewModel.Modules != null ? CreateFilterableTableViewModel(viewModel.Modules, viewModel.SelectedModule, "Modules", "Cells", string.Empty, viewModel.FilterModules, true) : null;
            });
        }

        /// <summary>
        /// Maps items to rows of id, name and a third column. For modules that column is each
        /// item's formatted cell count, which requires every item to be a ModuleItemModel or the
        /// cast throws. The title gets the row count appended, for example "Models (4)". The
        /// preselected row is the first one whose label equals the selected item's name, so
        /// duplicate names select the earliest.
        /// </summary>
        private static ReduxFilterableTableViewModel CreateFilterableTableViewModel(System.Collections.Generic.IEnumerable<ItemModel> itemModelList, ItemModel selectedItemModel, string title, string header, string defaultColumnValue, string filter, bool modules = false)
        {
            var itemList = itemModelList
                .Select(x =>
                {
                    if (modules)
                    {
                        // Overwrites the captured parameter, but it is set again before each
                        // module's row is built.
                        defaultColumnValue = Utility.FormatNumber(((ModuleItemModel)x).CellCount);
                    }

                    return new FilterableTableItem(x.Id, x.Name, defaultColumnValue);
                })
                .ToList();
            var preSelectedItem = selectedItemModel != null ? itemList.FirstOrDefault(x => x.Label.Equals(selectedItemModel.Name)) : null;
            return new ReduxFilterableTableViewModel($"{title} ({itemList.Count})", header, itemList, filter, preSelectedItem);
        }

        private async void workspaces_Selected(object sender, RoutedEventArgs e)
        {
            // Only a selection made while the sender holds mouse capture proceeds, so the
            // SelectedItem assignment in Apply does not trigger a reload.
            if (workspaces.SelectedItem == null || !((UIElement)sender).IsMouseCaptured)
            {
                return;
            }

            // Guid.Parse throws FormatException if the id is not a GUID.
            var wsId = System.Guid.Parse(((ItemModel)workspaces.SelectedItem).Id);
            Store.Instance.Dispatch(ConnectActions.SelectWorkspace(wsId));
            // The workspace is recorded before its models are fetched.
            await Store.Instance.Dispatch(DorriliaActions.GetModels(wsId));
        }

        private async void models_SelectionChanged(object sender, System.EventArgs e)
        {
            var wsId = ((ItemModel)workspaces.SelectedItem).Id;
            var m = ((ReduxFilterableTableSelectionEventArgs)e).SelectedItem.Id;
            Store.Instance.Dispatch(ConnectActions.SelectModel(System.Guid.Parse(m)));
            await Store.Instance.Dispatch(DorriliaActions.GetModules(System.Guid.Parse(wsId), System.Guid.Parse(m)));
        }

        private async void modules_SelectionChanged(object sender, System.EventArgs e)
        {
            var wsId = System.Guid.Parse(((ItemModel)workspaces.SelectedItem).Id);
            // The model id comes from the models table's current selection, not from the store.
            var m = System.Guid.Parse(((FilterableTableItem)ModelsTable.FilterableTable.SelectedItem).Id);
            var e2 = (ReduxFilterableTableSelectionEventArgs)e;
            long moduleId;
            // A module id that is not numeric ends the handler with nothing dispatched.
            if (!long.TryParse(e2.SelectedItem.Id, out moduleId))
            {
                return;
            }

            var moduleName = e2.SelectedItem.Label;
            // The module and its dimensions are awaited in order, and the module is marked
            // selected only after both are loaded.
            await Store.Instance.Dispatch(ModuleActions.GetModule(wsId, m, moduleId));
            await Store.Instance.Dispatch(DorriliaActions.GetDimensions(wsId, m, moduleId));
            Store.Instance.Dispatch(ConnectActions.SelectModule(moduleId, moduleName));
        }

        private void modules_FilterChanged(object sender, System.EventArgs e)
        {
            var filter = ((ReduxFilterableTableFilterEventArgs)e).Filter;
            Store.Instance.Dispatch(ConnectActions.FilterModules(filter));
        }

        private void models_FilterChanged(object sender, System.EventArgs e)
        {
            var filter = ((ReduxFilterableTableFilterEventArgs)e).Filter;
            Store.Instance.Dispatch(ConnectActions.FilterModels(filter));
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops further Apply calls once the page leaves the visual tree.
            _subscription.Dispose();
        }
    }

    /// <summary>
    /// One-way converter that ignores its input and builds a new BitmapImage from a fixed pack URI
    /// on each call.
    /// </summary>
    public class ImageConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var uri = new System.Uri("pack://application:,,,/Dorrilia.Addins.Excel;component/Images/details.png", System.UriKind.RelativeOrAbsolute);
            return new BitmapImage(uri);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding back from the image is unsupported.
            throw new System.NotSupportedException();
        }
    }
}
