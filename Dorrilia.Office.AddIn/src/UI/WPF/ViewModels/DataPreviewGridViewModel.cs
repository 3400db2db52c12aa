using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorrilia.Office.AddIn.UI.WPF.Controls;
using Dorrilia.Office.AddIn.UI.WPF.Events;
using Dorrilia.Office.AddIn.UI.WPF.Models;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels
{
    /// <summary>
    /// The data preview of a wizard: the table built by ConnectionHelper.BuildViewDataTable (row id
    /// and label column pairs first, then the data columns; the first rows are the column headers)
    /// plus one selectable entity per data column and per data row. Unticking an entity hides it.
    /// </summary>
    public class DataPreviewGridViewModel : ViewModelBase
    {
        private const string RowIdsPrefix = "RowLongEntityIds";
        private const string ColumnIdPrefix = "EntityLongId-";
        private readonly int _listsOnRows;
        private readonly int _headerRows;
        private DataTable _dataTable;

        public DataPreviewGridViewModel()
        {
            Columns = new List<SelectionEntity>();
            Rows = new List<SelectionEntity>();
        }

        public DataPreviewGridViewModel(DataTable data, IList<SelectionEntity> columns, IList<SelectionEntity> rows,
            int numberOfListsOnRows, int numberOfListsOnColumns)
            : this(data, numberOfListsOnRows, numberOfListsOnColumns, id => IsSelected(columns, id) && IsSelected(rows, id))
        {
        }

        public DataPreviewGridViewModel(DataTable data, IList<long[]> hiddenDimensions, int numberOfListsOnRows,
            int numberOfListsOnColumns)
            : this(data, numberOfListsOnRows, numberOfListsOnColumns,
                id => hiddenDimensions == null || hiddenDimensions.All(h => h[0] != id))
        {
        }

        private DataPreviewGridViewModel(DataTable data, int numberOfListsOnRows, int numberOfListsOnColumns,
            Func<long, bool> isSelected)
        {
            _listsOnRows = Math.Max(numberOfListsOnRows, data.Columns.Cast<DataColumn>().Count(c => c.ColumnName.StartsWith(RowIdsPrefix)));
            _headerRows = Math.Max(1, numberOfListsOnColumns);
            _dataTable = data;
            Columns = DataColumns().Select(c => Track(new SelectionEntity(Convert.ToString(data.Rows.Count >= _headerRows ? data.Rows[_headerRows - 1][c] : c.ColumnName),
                ColumnIds(c).LastOrDefault(), false), isSelected)).ToList();
            Rows = data.Rows.Cast<DataRow>().Skip(_headerRows)
                .Select(r => Track(new SelectionEntity(Convert.ToString(r[Math.Min(2 * _listsOnRows - 1, data.Columns.Count - 1)]),
                    RowIds(r).LastOrDefault(), false), isSelected)).ToList();
        }

        public event EventHandler SelectedCellChanged;

        public event Action<SelectedCellDetailsViewModel> OnCellSelected;

        /// <summary>
        /// Raised when a column or row is ticked or unticked.
        /// </summary>
        public event EventHandler<SelectionEntityChangedEventArgs> HiddenEntitiesUpdated;

        public DataTable DataTable
        {
            get => _dataTable;
            set
            {
                _dataTable = value;
                OnPropertyChanged(nameof(DataTable));
            }
        }

        public IList<SelectionEntity> Columns { get; }

        public IList<SelectionEntity> Rows { get; }

        public DataPreviewGridControl DataGridInstance { get; set; }

        /// <summary>
        /// Row index (in the table) and column name of the cell whose row and column member ids are
        /// those of the given cell; null when the preview holds no such cell.
        /// </summary>
        public Tuple<int, string> FindItemLocation(SelectedCellDetailsViewModel cellDetails)
        {
            if (_dataTable == null || cellDetails == null) return null;
            var column = DataColumns().FirstOrDefault(c => SameIds(ColumnIds(c), cellDetails.ColumnEntityLongIds));
            if (column == null) return null;
            for (var i = _headerRows; i < _dataTable.Rows.Count; i++)
            {
                if (SameIds(RowIds(_dataTable.Rows[i]), cellDetails.RowEntityLongIds))
                {
                    return new Tuple<int, string>(i, column.ColumnName);
                }
            }

            return null;
        }

        /// <summary>
        /// The data cell of that table row under that column (its content and its row and column member ids); null for a
        /// header row or a label column.
        /// </summary>
        public SelectedCellDetailsViewModel CellDetails(DataRow row, string columnName)
        {
            var column = DataColumns().FirstOrDefault(c => c.ColumnName == columnName);
            if (column == null || _dataTable.Rows.IndexOf(row) < _headerRows) return null;
            return new SelectedCellDetailsViewModel
            {
                CellContent = Convert.ToString(row[column]),
                ColumnEntityLongIds = ColumnIds(column).ToList(),
                RowEntityLongIds = RowIds(row).ToList()
            };
        }

        /// <summary>
        /// Marks the cell as selected in the grid and tells the listeners.
        /// </summary>
        public void SelectCell(SelectedCellDetailsViewModel cellDetails)
        {
            DataGridInstance?.SelectItem(cellDetails);
            SelectedCellChanged?.Invoke(this, EventArgs.Empty);
            OnCellSelected?.Invoke(cellDetails);
        }

        private SelectionEntity Track(SelectionEntity entity, Func<long, bool> isSelected)
        {
            entity.IsSelected = isSelected(entity.EntityId);
            entity.SelectionEntityUpdated += (s, e) => HiddenEntitiesUpdated?.Invoke(this, e);
            return entity;
        }

        private IEnumerable<DataColumn> DataColumns()
        {
            return _dataTable.Columns.Cast<DataColumn>().Skip(2 * _listsOnRows);
        }

        private static IEnumerable<long> ColumnIds(DataColumn column)
        {
            return column.ExtendedProperties.Keys.Cast<object>().Select(k => k.ToString())
                .Where(k => k.StartsWith(ColumnIdPrefix) && k.Count(ch => ch == '-') == 2)
                .OrderBy(k => int.Parse(k.Substring(k.LastIndexOf('-') + 1)))
                .Select(k => Convert.ToInt64(column.ExtendedProperties[k]));
        }

        private IEnumerable<long> RowIds(DataRow row)
        {
            return Enumerable.Range(0, _listsOnRows).Select(i => row[2 * i])
                .Where(v => v != DBNull.Value && long.TryParse(v.ToString(), out _)).Select(v => long.Parse(v.ToString()));
        }

        private static bool SameIds(IEnumerable<long> ids, IEnumerable<long> other)
        {
            return other != null && ids.SequenceEqual(other);
        }

        private static bool IsSelected(IList<SelectionEntity> entities, long id)
        {
            var entity = entities?.FirstOrDefault(e => e.EntityId == id);
            return entity == null || entity.IsSelected;
        }
    }
}
