using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Dorrilia.Core.WPF.UI.Commands;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    /// <summary>
    /// Pivot and filter surface (PivotControl) of the connection wizard and of the pivot dialog: the connection's dimensions
    /// on rows, columns and pages, each a <see cref="PivotObjectViewModel"/> whose members the user ticks. OK/Finish
    /// (<see cref="ValidateConnection"/>) puts the layout on the connection and checks it.
    /// </summary>
    public class PivotAndFilterViewModel : ReactiveObject
    {
        private readonly IExcelLimitsProvider _limits;
        private readonly Dictionary<PivotObjectViewModel, KeyValuePair<IPivotable, IList<IDimensionMetaData>>> _dimensions =
            new Dictionary<PivotObjectViewModel, KeyValuePair<IPivotable, IList<IDimensionMetaData>>>();
        private bool _isMultisheetConnection;
        private bool _isSyncGroupConnection;
        private string _validationMessage;

        public PivotAndFilterViewModel(DorriliaConnection connection, IExcelLimitsProvider limits, bool isNewOrPivoted)
        {
            Connection = connection;
            _limits = limits;
            IsNewOrPivoted = isNewOrPivoted;
            _isMultisheetConnection = connection.IsMultiSheet;
            _isSyncGroupConnection = connection.IsGroupSynchronized;
            Rows = Axis(connection.RowDimensions);
            Columns = Axis(connection.ColumnDimensions);
            Pages = Axis(connection.PageDimensions);
            // A view's layout is the server's (its refresh lays it out again), so only a query connection is pivoted.
            MoveToRowsCommand = new RelayCommand(d => Move((PivotObjectViewModel) d, Rows), _ => connection is QueryConnection);
            MoveToColumnsCommand = new RelayCommand(d => Move((PivotObjectViewModel) d, Columns), _ => connection is QueryConnection);
            MoveToPagesCommand = new RelayCommand(d => Move((PivotObjectViewModel) d, Pages), _ => connection is QueryConnection);
        }

        public DorriliaConnection Connection { get; }

        public bool IsNewOrPivoted { get; }

        public bool IsMultisheetConnection { get => _isMultisheetConnection; set => this.RaiseAndSetIfChanged(ref _isMultisheetConnection, value); }

        public bool IsSyncGroupConnection { get => _isSyncGroupConnection; set => this.RaiseAndSetIfChanged(ref _isSyncGroupConnection, value); }

        public string ValidationMessage { get => _validationMessage; private set => this.RaiseAndSetIfChanged(ref _validationMessage, value); }

        public ObservableCollection<PivotObjectViewModel> Rows { get; }

        public ObservableCollection<PivotObjectViewModel> Columns { get; }

        public ObservableCollection<PivotObjectViewModel> Pages { get; }

        /// <summary>Move the dimension given as the parameter to the end of that axis.</summary>
        public ICommand MoveToRowsCommand { get; }

        public ICommand MoveToColumnsCommand { get; }

        public ICommand MoveToPagesCommand { get; }

        /// <summary>
        /// Puts the surface's axes on the connection (a page dimension keeps its active member while it is ticked, else takes
        /// its first ticked member). True when rows and columns each have 1..limit dimensions with a ticked member, every page
        /// dimension has a ticked member and, for a multi-sheet connection, at least one page member combination is ticked.
        /// Stores the multi-sheet choice on the connection.
        /// </summary>
        public bool ValidateConnection()
        {
            Connection.RowDimensions = Rows.ToDictionary(d => _dimensions[d].Key, d => _dimensions[d].Value);
            Connection.ColumnDimensions = Columns.ToDictionary(d => _dimensions[d].Key, d => _dimensions[d].Value);
            var active = Connection.ActivePageMemberByDimID ?? new Dictionary<long, IDimensionMetaData>();
            Connection.PageDimensions = Pages.ToDictionary(d => _dimensions[d].Key, d => _dimensions[d].Value);
            Connection.ActivePageMemberByDimID = Connection.PageDimensions.ToDictionary(p => p.Key.ID,
                p => ActivePageMember(p.Value, active.TryGetValue(p.Key.ID, out var member) ? member : null));
            var rows = Connection.RowDimensions.Count;
            var columns = Connection.ColumnDimensions.Count;
            if (rows == 0 || rows > (_limits?.MaxRowDimensions ?? rows) || !Connection.GetRowHeadersMetaData().Any())
            {
                ValidationMessage = UIStrings.PivotFilterDlg_RowsMustHaveOneDim;
                return false;
            }
            if (columns == 0 || columns > (_limits?.MaxColumnDimensions ?? columns) || !Connection.GetColumnHeadersMetaData().Any())
            {
                ValidationMessage = UIStrings.PivotFilterDlg_ColumnsMustHaveOneDim;
                return false;
            }
            if (Connection.ActivePageMemberByDimID.Values.Contains(null) || IsMultisheetConnection && !Connection.GetAllSelectedPageMemberCombinations().Any())
            {
                ValidationMessage = UIStrings.PivotFilterDlg_Empty;
                return false;
            }
            ValidationMessage = null;
            Connection.IsMultiSheet = IsMultisheetConnection;
            Connection.IsGroupSynchronized = IsMultisheetConnection && IsSyncGroupConnection;
            return true;
        }

        private static IDimensionMetaData ActivePageMember(IList<IDimensionMetaData> members, IDimensionMetaData active) =>
            members?.FirstOrDefault(m => m.IsSelected && m.ID == active?.ID) ?? members?.FirstOrDefault(m => m.IsSelected);

        private ObservableCollection<PivotObjectViewModel> Axis(IDictionary<IPivotable, IList<IDimensionMetaData>> dimensions)
        {
            var axis = new ObservableCollection<PivotObjectViewModel>();
            foreach (var dimension in dimensions ?? new Dictionary<IPivotable, IList<IDimensionMetaData>>())
            {
                // The item view models tick the connection's own members; the copied list is the one the constructor consumes.
                var pivotObject = new PivotObjectViewModel(dimension.Key, dimension.Value?.ToList());
                _dimensions[pivotObject] = dimension;
                axis.Add(pivotObject);
            }
            return axis;
        }

        private void Move(PivotObjectViewModel dimension, ObservableCollection<PivotObjectViewModel> axis)
        {
            Rows.Remove(dimension);
            Columns.Remove(dimension);
            Pages.Remove(dimension);
            axis.Add(dimension);
        }
    }
}
