using System.Linq;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    /// <summary>
    /// Pivot and filter step of the connection wizard: the axes and selections live on the connection; this checks them.
    /// </summary>
    public class PivotAndFilterViewModel : ReactiveObject
    {
        private readonly IExcelLimitsProvider _limits;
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
        }

        public DorriliaConnection Connection { get; }

        public bool IsNewOrPivoted { get; }

        public bool IsMultisheetConnection { get => _isMultisheetConnection; set => this.RaiseAndSetIfChanged(ref _isMultisheetConnection, value); }

        public bool IsSyncGroupConnection { get => _isSyncGroupConnection; set => this.RaiseAndSetIfChanged(ref _isSyncGroupConnection, value); }

        public string ValidationMessage { get => _validationMessage; private set => this.RaiseAndSetIfChanged(ref _validationMessage, value); }

        /// <summary>
        /// True when rows and columns each have 1..limit dimensions with a selected member and,
        /// for a multi-sheet connection, at least one page member combination is selected. Stores the multi-sheet choice on the connection.
        /// </summary>
        public bool ValidateConnection()
        {
            var rows = Connection.RowDimensions?.Count ?? 0;
            var columns = Connection.ColumnDimensions?.Count ?? 0;
            if (rows == 0 || rows > (_limits?.MaxRowDimensions ?? rows) || Connection.GetRowHeadersMetaData().Any(d => !d.Any()))
            {
                ValidationMessage = UIStrings.PivotFilterDlg_RowsMustHaveOneDim;
                return false;
            }
            if (columns == 0 || columns > (_limits?.MaxColumnDimensions ?? columns) || Connection.GetColumnHeadersMetaData().Any(d => !d.Any()))
            {
                ValidationMessage = UIStrings.PivotFilterDlg_ColumnsMustHaveOneDim;
                return false;
            }
            if (IsMultisheetConnection && !Connection.GetAllSelectedPageMemberCombinations().Any())
            {
                ValidationMessage = UIStrings.PivotFilterDlg_Empty;
                return false;
            }
            ValidationMessage = null;
            Connection.IsMultiSheet = IsMultisheetConnection;
            Connection.IsGroupSynchronized = IsMultisheetConnection && IsSyncGroupConnection;
            return true;
        }
    }
}
