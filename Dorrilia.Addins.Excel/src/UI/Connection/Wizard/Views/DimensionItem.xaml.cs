/*
 * Shows one dimension item with its filter state, lets the user open its member panel or select
 * all of its members, and lets one item be dropped onto another to swap them. On load it
 * subscribes to the shared Store and maps each relevant state change through PageHandleSelectors
 * for this item's Id. Apply then copies the result onto the controls on the UI thread, and unload
 * disposes the subscription, so Loaded must come before Unloaded. User actions never change
 * controls directly: they dispatch FilterActions and wait for the new state to come back.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Dorrilia.Addins.Excel;
using Dorrilia.Addins.Excel.Connection.Wizard.Filter;
using Dorrilia.Addins.Excel.Connection.Wizard.Select;
using Dorrilia.Addins.Excel.Connection.Wizard.Select.Actions;
using Dorrilia.Addins.Excel.Models;
using GongSolutions.Wpf.DragDrop;

namespace Dorrilia.Addins.UI.Connection.Wizard.Views
{
    /// <summary>
    ///     Interaction logic for DimensionItem.xaml
    /// </summary>
    public partial class DimensionItem
    {
        /// <summary>
        /// Set in PageHandle_Loaded; PageHandle_OnUnloaded expects it to be set already.
        /// </summary>
        private IDisposable _subscription;

        public DimensionItem()
        {
            InitializeComponent();
        }

        public PageHandleDragNDropModel PageHandleDragNDropModel { get; } = new PageHandleDragNDropModel();

        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke, since controls may only be touched
        /// there. It changes nothing unless DataContext is an ItemModel and a member panel view
        /// model is present.
        /// </summary>
        public void Apply(PageHandleViewModel viewModel)
        {
            Dispatcher.Invoke(() =>
            {
                if (!(DataContext is ItemModel model))
                {
                    return;
                }

                if (viewModel?.MemberPanelViewModel == null)
                {
                    return;
                }

                // FilterOff and FilterOn follow separate flags, so both, one or neither may be
                // visible.
                FilterOff.Visibility = viewModel.MemberPanelViewModel.AllSelected
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                FilterOn.Visibility = viewModel.MemberPanelViewModel.Filtered
                    ? Visibility.Visible
                    : Visibility.Collapsed;

                // Popup state mirrors PanelExpanded from the store; TogglePanel dispatches rather
                // than setting IsOpen itself.
                Pup.IsOpen = viewModel.MemberPanelViewModel.PanelExpanded;
                SelectedCount.Text = viewModel.MemberPanelViewModel.SelectedCount;
                SelectAllCheckBox.IsChecked = viewModel.MemberPanelViewModel.AllSelected;

                HierarchicalTreeView.DataContext = viewModel?.MemberPanelViewModel.RootTreeMembers;
                HierarchicalTreeView.InPages = viewModel?.MemberPanelViewModel.InPages ?? false;
            });
        }

        private void PageHandle_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContext must already be an ItemModel here, or the cast throws.
            var item = (ItemModel) DataContext;
            // The selector runs again only when the Dorrilia, Wizard or Ui part of the state
            // changes. Id must parse as a long, or long.Parse throws.
            _subscription = Store.Instance.DistinctUntilChanged(state =>
                    new
                    {
                        state.Dorrilia,
                        state.Wizard,
                        state.Ui
                    }
                )
                .Select(state => PageHandleSelectors.PageHandleSelector.Invoke(long.Parse(item.Id), state))
                .Subscribe(Apply);
        }

        private void TogglePanel(object sender, RoutedEventArgs e)
        {
            var item = (ItemModel) DataContext;
            Store.Instance.Dispatch(FilterActions.ExpandPanel(item.Id));
        }

        private void SelectAllChecked(object sender, RoutedEventArgs e)
        {
            var model = (ItemModel) DataContext;

            // IsChecked is a bool?, and its ToString gives "True" only for true, so both false and
            // an indeterminate null dispatch DeselectAllMembers.
            var selected = ((CheckBox) sender).IsChecked;
            var selectedId = long.Parse(model.Id);
            Store.Instance.Dispatch(
                selected.ToString() == "True"
                    ? FilterActions.SelectAllMembers(selectedId)
                    : FilterActions.DeselectAllMembers(selectedId));
        }

        private void PageHandle_OnUnloaded(object sender, RoutedEventArgs e)
        {
            _subscription.Dispose();
        }
    }

    public class PageHandleDragNDropModel : IDropTarget
    {
        public void DragOver(IDropInfo dropInfo)
        {
            // Highlight rather than Insert, because a drop here replaces the target item instead
            // of inserting between items.
            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
            dropInfo.Effects = DragDropEffects.Move;
        }

        public void Drop(IDropInfo dropInfo)
        {
            if (dropInfo == null || dropInfo.DragInfo == null)
            {
                return;
            }

            // Assumes Data is a single ItemModel and that the visual target is a Border whose Grid
            // child is bound to the target item.
            var sourceItem = (ItemModel) dropInfo.Data;

            var sourceIndex = dropInfo.DragInfo.SourceIndex;

            var targetCell = (Border) dropInfo.VisualTarget;

            var targetItem = (ItemModel) ((Grid) targetCell.Child).DataContext;

            var targetList = GetListViewFromChild(targetCell);
            // Example: item A at index 0 of RowsList is dropped on item B at index 2 of
            // ColumnsList; this dispatches Drop(RowsList, ColumnsList, A, 2), then
            // Drop(ColumnsList, RowsList, B, 0), swapping the two items.
            var targetIndex = targetList.Items.IndexOf(targetItem);
            var sourceList = (ListView) dropInfo.DragInfo.VisualSource;


            Store.Instance.Dispatch(SelectActions.DropUi());
            Store.Instance.Dispatch(SelectActions.Drop(sourceList.Name, targetList.Name, sourceItem.Id, targetIndex));

            Store.Instance.Dispatch(SelectActions.Drop(targetList.Name, sourceList.Name, targetItem.Id, sourceIndex));
        }

        /// <summary>
        /// Walks up the visual tree one parent at a time. It skips the starting object and returns
        /// the first ListView ancestor, or null on reaching the root.
        /// </summary>
        private static ListView GetListViewFromChild(DependencyObject obj)
        {
            if (obj == null)
            {
                return null;
            }

            var parent = VisualTreeHelper.GetParent(obj);
            if (parent == null)
            {
                return null;
            }

            if (parent is ListView)
            {
                return parent as ListView;
            }

            return GetListViewFromChild(parent);
        }
    }
}
