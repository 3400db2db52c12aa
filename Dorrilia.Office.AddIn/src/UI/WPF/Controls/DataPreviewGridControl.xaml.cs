/*
 * Shows a view model's data in a DataGrid, styles cells on hover and on selection, and reports
 * which rows and columns the user hid. Setting ViewModel subscribes to its SelectedCellChanged
 * event and gives it a reference back to this control, so the view model can call SelectItem and
 * ItemDeselected. Cell edits are always cancelled. When HasSelectableCells is set, a change of
 * current cell starts an edit, and the BeginningEdit handler turns the clicked cell into cell
 * details that it selects in the view model. When EditingTable turns false, the ids of the
 * unselected columns and rows are raised through PreviewDataGridUpdated. All of the handlers share
 * previousStyle.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Dorrilia.Office.AddIn.UI.WPF.Adorners;
using Dorrilia.Office.AddIn.UI.WPF.Events;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent;

namespace Dorrilia.Office.AddIn.UI.WPF.Controls
{
    /// <summary>
    ///     Interaction logic for DataPreviewGridControl.xaml
    /// </summary>
    public partial class DataPreviewGridControl
    {
        public static readonly DependencyProperty EditModeProperty =
            DependencyProperty.Register("EditMode", typeof(bool), typeof(DataPreviewGridControl),
                new PropertyMetadata(false));

        public static readonly DependencyProperty EditingTableProperty =
            DependencyProperty.Register("EditingTable", typeof(bool), typeof(DataPreviewGridControl),
                new PropertyMetadata(false, EditingTableChanged));

        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(DataPreviewGridViewModel), typeof(DataPreviewGridControl),
                new UIPropertyMetadata(null, ViewModelChanged));

        /// <summary>
        /// MouseEnter records the cell's style here before the hover style is applied, and each
        /// selection method records the style it applies, so MouseLeave restores whichever was
        /// written last.
        /// </summary>
        private Style previousStyle;

        public DataPreviewGridControl()
        {
            InitializeComponent();
        }

        public DataPreviewGridControl(DataPreviewGridViewModel viewModel) : this()
        {
            ViewModel = viewModel;
        }

        public event PreviewDataGridUpdatedEventHandler PreviewDataGridUpdated;

        public DataPreviewGridViewModel ViewModel
        {
            get => (DataPreviewGridViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        public bool EditMode
        {
            get => (bool)GetValue(EditModeProperty);
            set => SetValue(EditModeProperty, value);
        }

        public bool EditingTable
        {
            get => (bool)GetValue(EditingTableProperty);
            set => SetValue(EditingTableProperty, value);
        }

        /// <summary>
        /// When true, hovering changes no style and adds no adorner.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Turns on the click-to-select flow: CurrentCellChanged, BeginningEdit and selection
        /// styling.
        /// </summary>
        public bool HasSelectableCells { get; set; }

        public double GridHeight
        {
            get => PreviewDataGrid.Height;
            set => PreviewDataGrid.Height = value;
        }

        /// <summary>
        /// Ids of the unselected columns come first, followed by the ids of the unselected rows,
        /// all in one collection.
        /// </summary>
        public Collection<long> HiddenItems
        {
            get
            {
                var hiddenItems = new Collection<long>();
                foreach (var selectionEntity in ViewModel.Columns.Where(x => !x.IsSelected))
                    hiddenItems.Add(selectionEntity.EntityId);
                foreach (var row in ViewModel.Rows.Where(x => !x.IsSelected)) hiddenItems.Add(row.EntityId);
                return hiddenItems;
            }
        }

        private void ViewModelOnSelectedCellChanged(object sender, EventArgs eventArgs)
        {
            if (HasSelectableCells)
                if (PreviewDataGrid.SelectedCells.Count > 0)
                {
                    // Only the first selected cell is restyled.
                    var selectedCell = PreviewDataGrid.SelectedCells.ElementAt(0);
                    var cellContent = selectedCell.Column.GetCellContent(selectedCell.Item);
                    // GetCellContent returns null when the cell has no generated content, for
                    // example when it is scrolled out of view.
                    if (cellContent == null) return;
                    var cell = (DataGridCell)cellContent.Parent;
                    cell.Style = (Style)FindResource("PreviewGridSelectedItem");
                    previousStyle = cell.Style;
                }
        }

        private void PreviewDataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            // Starting an edit is what raises BeginningEdit, where the click is handled.
            if (HasSelectableCells) ((DataGrid)sender).BeginEdit();
        }

        /// <summary>
        /// No cell is edited: where cells are selectable, the clicked data cell is selected in the view model (the text
        /// wizard inserts it as a field).
        /// </summary>
        private void PreviewDataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            e.Cancel = true;
            // The result is null when cells are not selectable, the row is not a DataRowView, or
            // there is no view model. In any of those cases nothing is selected.
            var cellDetails = HasSelectableCells && e.Row.Item is DataRowView row ? ViewModel?.CellDetails(row.Row, e.Column.Header?.ToString()) : null;
            if (cellDetails != null) ViewModel.SelectCell(cellDetails);
        }

        public void ItemDeselected(SelectedCellDetailsViewModel cellDetails)
        {
            // The location pairs a row index into Items (Item1) with a column header text (Item2).
            // Null means the cell could not be found.
            var location = ViewModel.FindItemLocation(cellDetails);
            if (location == null) return;
            // The column is matched by its header text, and the first match wins.
            var element = PreviewDataGrid.Columns.FirstOrDefault(x => x.Header.ToString() == location.Item2)
                ?.GetCellContent(PreviewDataGrid.Items[location.Item1]);
            if (element != null)
            {
                var cell = (DataGridCell)element.Parent;
                cell.Style = (Style)FindResource("PreviewGridItem");
                previousStyle = cell.Style;
            }
        }

        public void SelectItem(SelectedCellDetailsViewModel cellDetails)
        {
            var location = ViewModel.FindItemLocation(cellDetails);
            if (location == null) return;
            var column = PreviewDataGrid.Columns.FirstOrDefault(x => x.Header.ToString() == location.Item2);
            if (column != null)
            {
                var cell = (DataGridCell)column.GetCellContent(PreviewDataGrid.Items[location.Item1])?.Parent;
                if (cell == null) return;
                cell.Style = (Style)FindResource("PreviewGridSelectedItem");
                previousStyle = cell.Style;
            }
        }

        private void PreviewDataGrid_OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Keeps only columns whose property names parse as integers no greater than 75. For
            // example, "12" is kept, while "76" and "Name" are dropped, because a name that does
            // not parse becomes int.MaxValue.
            if (!int.TryParse(e.PropertyName, out var intPropertyName))
            {
                e.Cancel = true;
                intPropertyName = int.MaxValue;
            }

            if (e.PropertyName.StartsWith("RowLongEntityIds") || intPropertyName > 75) e.Cancel = true;
        }

        private void MouseEnter_OnHandler(object sender, MouseEventArgs e)
        {
            if (IsReadOnly) return;
            if (sender is DataGridCell cell)
            {
                // Saves the current style so MouseLeave can restore it.
                previousStyle = cell.Style;
                cell.Style = (Style)FindResource("PreviewGridFocusItem");
                AdornerLayer.GetAdornerLayer(TopLevelAdornerLayer).Add(new PlusImageAdorner(cell));
            }
        }

        private void MouseLeave_OnHandler(object sender, MouseEventArgs e)
        {
            if (IsReadOnly) return;
            if (sender is DataGridCell cell)
            {
                cell.Style = previousStyle;
                var layer = AdornerLayer.GetAdornerLayer(TopLevelAdornerLayer);
                // GetAdorners returns null when the cell has no adorners.
                var adorners = layer.GetAdorners(cell);
                if (adorners == null) return;
                // Only the first adorner is checked, and it is removed only if it is the plus
                // image added on enter.
                var adorner = adorners.FirstOrDefault();
                if (adorner is PlusImageAdorner) layer.Remove(adorner);
            }
        }

        private static void ViewModelChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is DataPreviewGridControl dataControl)
                if (dataControl.ViewModel != null)
                {
                    // The handler is attached to the new view model, and the back-reference lets
                    // that view model drive SelectItem and ItemDeselected.
                    dataControl.ViewModel.SelectedCellChanged += dataControl.ViewModelOnSelectedCellChanged;
                    dataControl.ViewModel.DataGridInstance = dataControl;
                }
        }

        private static void EditingTableChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is DataPreviewGridControl dataControl)
                if (!(bool)e.NewValue)
                    dataControl.OnPreviewDataGridUpdated(dataControl.HiddenItems);
        }

        protected virtual void OnPreviewDataGridUpdated(Collection<long> hiddenItems)
        {
            PreviewDataGridUpdated?.Invoke(this, new PreviewDataGridUpdatedEventArgs(hiddenItems));
        }
    }
}
