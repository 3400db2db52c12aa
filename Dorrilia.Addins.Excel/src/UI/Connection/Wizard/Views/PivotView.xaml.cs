/*
 * The wizard's pivot layout page: three ListViews for rows, columns and pages that the user
 * rearranges by drag and drop. The constructor subscribes to the Store before setting DataContext.
 * Each distinct change of the Dorrilia, Wizard or Ui state is mapped through SelectSelector and
 * applied on the UI thread. Apply replaces a list's items only when they differ, and tints all
 * three lists while a drag is under way. The nested SelectModel is both drag source and drop
 * target. Like the rest of the page, it dispatches SelectActions and FilterActions instead of
 * moving items, and the lists change when the new state arrives. Loading the page requests
 * dimension members.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Dorrilia.Addins.Excel;
using Dorrilia.Addins.Excel.Connection.Wizard.Filter;
using Dorrilia.Addins.Excel.Connection.Wizard.Select;
using Dorrilia.Addins.Excel.Connection.Wizard.Select.Actions;
using Dorrilia.Addins.Excel.Models;
using GongSolutions.Wpf.DragDrop;
using GongSolutions.Wpf.DragDrop.Utilities;

namespace Dorrilia.Addins.UI.Connection.Wizard.Views
{
    /// <summary>
    ///     Interaction logic for PivotView.xaml
    /// </summary>
    public partial class PivotView
    {
        /// <summary>
        /// Light tint used while IsDragged is set; DefaultColor is opaque white; BrushConverter
        /// parses both.
        /// </summary>
        private const string DraggingColor = "#EDF4FC";

        private const string DefaultColor = "#FFFFFFFF";

        /// <summary>
        /// Subscribed once in the constructor but disposed on every Unloaded, so a page loaded
        /// again after unloading receives no further updates.
        /// </summary>
        private readonly IDisposable _subscription;

        public PivotView()
        {
            InitializeComponent();

            Unloaded += Page_Unloaded;
            Loaded += Page_Loaded;
            MouseDown += Page_MouseDown;

            _subscription = Store.Instance.DistinctUntilChanged(state =>
                    new
                    {
                        state.Dorrilia,
                        state.Wizard,
                        state.Ui
                    }
                )
                .Select(state => SelectSelectors.SelectSelector.Invoke(state))
                .Subscribe(Apply);

            DataContext = new SelectModel(this);
        }

        /// <summary>
        /// Ignores calls made before initialization finishes and events whose OriginalSource isn't
        /// a RadioButton. The action takes no argument, so the store alone decides the new mode.
        /// </summary>
        private void ChangeSheetMode(object sender, RoutedEventArgs e)
        {
            if (!IsInitialized)
            {
                return;
            }

            if (!(e.OriginalSource is RadioButton))
            {
                return;
            }

            Store.Instance.Dispatch(SelectActions.ChangeSheetMode());
        }

        public void Apply(SelectViewModel viewModel)
        {
            Dispatcher.Invoke(() =>
            {
                // SequenceEqual uses default equality on ItemModel. Leaving an unchanged list
                // alone avoids regenerating its items on every unrelated state change.
                if (RowsList.ItemsSource == null || !RowsList.ItemsSource.Cast<ItemModel>().SequenceEqual(viewModel.Rows))
                {
                    RowsList.ItemsSource = viewModel.Rows;
                }

                if (ColumnsList.ItemsSource == null || !ColumnsList.ItemsSource.Cast<ItemModel>().SequenceEqual(viewModel.Columns))
                {
                    ColumnsList.ItemsSource = viewModel.Columns;
                }

                if (PagesList.ItemsSource == null || !PagesList.ItemsSource.Cast<ItemModel>().SequenceEqual(viewModel.Pages))
                {
                    PagesList.ItemsSource = viewModel.Pages;
                }

                var m = new BrushConverter();

                Brush brush = viewModel.IsDragged
                    ? (Brush) @m.ConvertFromString(DraggingColor)
                    : (Brush) @m.ConvertFromString(DefaultColor);
                SetListBackgrounds(brush);
            });
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            _subscription.Dispose();
        }

        /// <summary>
        /// Awaits the dispatch that loads dimension members once the page is shown.
        /// </summary>
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            await Store.Instance.Dispatch(FilterActions.GetMembersOfDimensions());
        }

        private void SetListBackgrounds(Brush brush)
        {
            RowsList.Background = brush;
            ColumnsList.Background = brush;
            PagesList.Background = brush;
        }

        /// <summary>
        /// A click anywhere on the page sends ExpandPanel with an empty Id, the same action
        /// StartDrag sends.
        /// </summary>
        private void Page_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Store.Instance.Dispatch(FilterActions.ExpandPanel(""));
        }

        public class SelectModel : IDropTarget, IDragSource
        {
            /// <summary>
            /// Caps RowsList and ColumnsList at three items; PagesList has no cap.
            /// </summary>
            private static int MAX_NESTED_DIMS = 3;
            private readonly PivotView _selectView;

            public SelectModel(PivotView selectView)
            {
                _selectView = selectView;
            }

            /// <summary>
            /// Drags are allowed only once the store's Wizard.Filter state reports IsLoaded.
            /// </summary>
            public bool CanStartDrag(IDragInfo dragInfo)
            {
                return Store.Instance.GetState().Wizard.Filter.IsLoaded;
            }

            /// <summary>
            /// Resets the list backgrounds directly, without going through the store.
            /// </summary>
            public void DragCancelled()
            {
                var m = new BrushConverter();

                var brush = (Brush) m.ConvertFromString(DefaultColor);
                _selectView.SetListBackgrounds(brush);
            }

            public void DragOver(IDropInfo dropInfo)
            {
                // Insert and Move are set before the checks below, so targets that aren't
                // ListViews still show Move.
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                dropInfo.Effects = DragDropEffects.Move;

                if (!(dropInfo.DragInfo != null && dropInfo.VisualTarget is ListView))
                {
                    return;
                }

                var targetList = (ListView) dropInfo.VisualTarget;
                var targetName = targetList.Name;

                if ("PagesList".Equals(targetName))
                {
                    return;
                }

                // Uses an equality test on the target's current count. A list already holding
                // three items refuses every drop, including a reorder within that same list.
                if (targetList.Items.Count == MAX_NESTED_DIMS)
                {
                    dropInfo.Effects = DragDropEffects.None;
                }
            }

            public void Drop(IDropInfo dropInfo)
            {
                if (dropInfo?.DragInfo == null)
                {
                    return;
                }

                // Both branches come to UnfilteredInsertIndex, the position in the unfiltered
                // source collection.
                var insertIndex = dropInfo.InsertIndex != dropInfo.UnfilteredInsertIndex
                    ? dropInfo.UnfilteredInsertIndex
                    : dropInfo.InsertIndex;

                // Expects a single ItemModel, as StartDrag sets when exactly one item is dragged.
                var sourceItem = (ItemModel) dropInfo.Data;


                var targetList = (ListView) dropInfo.VisualTarget;
                var sourceList = (ListView) dropInfo.DragInfo.VisualSource;

                
                // DropUi goes out before the move, as in DimensionItem's swap; the list Names tell
                // the store which collections are involved.
                Store.Instance.Dispatch(SelectActions.DropUi());
                Store.Instance.Dispatch(
                    SelectActions.Drop(sourceList.Name, targetList.Name, sourceItem.Id, insertIndex));
            }

            public void Dropped(IDropInfo dropInfo)
            {
            }

            public void StartDrag(IDragInfo dragInfo)
            {
                // With one source item, Data is that item; with several, it is a typed list; with
                // none, Data stays as it is. Effects becomes None whenever Data is null.
                var sourceItemsCount = dragInfo.SourceItems.Cast<object>().Count();

                if (sourceItemsCount == 1)
                {
                    dragInfo.Data = dragInfo.SourceItems.Cast<object>().First();
                }
                else if (sourceItemsCount > 1)
                {
                    dragInfo.Data = TypeUtilities.CreateDynamicallyTypedList(dragInfo.SourceItems);
                }

                dragInfo.Effects = dragInfo.Data != null
                    ? DragDropEffects.Copy | DragDropEffects.Move
                    : DragDropEffects.None;

                Store.Instance.Dispatch(FilterActions.ExpandPanel(""));
                Store.Instance.Dispatch(SelectActions.StartDrag());
            }

            public bool TryCatchOccurredException(Exception exception)
            {
                // Returning false tells the drag-drop library the exception was not handled here.
                return false;
            }
        }
    }
}
