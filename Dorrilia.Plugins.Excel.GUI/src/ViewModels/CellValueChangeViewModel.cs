using System;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Common.UI.ViewModels;
using Dorrilia.Integrations.Common.UI.ViewModels.BaseClasses;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Spreadsheet.Models;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    /// <summary>
    /// One pending cell change of a writable connection, shown in the changes panel. Old value, new
    /// value and position are those of the wrapped change, so edits here are what gets sent.
    /// </summary>
    public class CellValueChangeViewModel : ViewModelBase, Dorrilia.Spreadsheet.Interfaces.ICellValueChange
    {
        private CellValueChange _change;
        private bool _hasError;
        private string _errorMessage;
        private CellMutationErrorCode? _errorCode;
        private bool _hasWarning;
        private string _warningMessage;
        private bool _isDisabled;
        private bool _isBusy;
        private SearchableListViewModel<string, int> _searchableItemList;

        public CellValueChangeViewModel()
        {
        }

        public CellValueChangeViewModel(CellValueChange change)
        {
            _change = change;
        }

        /// <summary>
        /// The same change as built by the Excel common layer (a twin class with the same fields).
        /// </summary>
        public CellValueChangeViewModel(Dorrilia.Integrations.Excel.Common.Models.CellValueChange change)
            : this(new CellValueChange(change.Position, change.DimensionMembersIds, change.OldValue, change.NewValue,
                change.NewFormula, change.TypeId, change.LineItemId))
        {
        }

        public CellValueChange Change { get => _change; set => this.RaiseAndSetIfChanged(ref _change, value); }

        public ImmutableVector Position
        {
            get => Change.Position;
            set { Change.Position = value; this.RaisePropertyChanged(); }
        }

        public object OldValue
        {
            get => Change.OldValue;
            set { Change.OldValue = value; this.RaisePropertyChanged(); }
        }

        public object NewValue
        {
            get => Change.NewValue;
            set { Change.NewValue = value; this.RaisePropertyChanged(); }
        }

        public long? LineItemId => Change.LineItemId;

        public object NewFormula => Change.NewFormula;

        public bool HasError { get => _hasError; set => this.RaiseAndSetIfChanged(ref _hasError, value); }

        public string ErrorMessage { get => _errorMessage; set => this.RaiseAndSetIfChanged(ref _errorMessage, value); }

        public CellMutationErrorCode? ErrorCode { get => _errorCode; set => this.RaiseAndSetIfChanged(ref _errorCode, value); }

        public bool HasWarning { get => _hasWarning; set => this.RaiseAndSetIfChanged(ref _hasWarning, value); }

        public string WarningMessage { get => _warningMessage; set => this.RaiseAndSetIfChanged(ref _warningMessage, value); }

        /// <summary>
        /// A disabled change stays in the list but is not sent.
        /// </summary>
        public bool IsDisabled { get => _isDisabled; set => this.RaiseAndSetIfChanged(ref _isDisabled, value); }

        public bool IsBusy { get => _isBusy; set => this.RaiseAndSetIfChanged(ref _isBusy, value); }

        /// <summary>
        /// Pick list of the allowed values when the cell's line item is a list.
        /// </summary>
        public SearchableListViewModel<string, int> SearchableItemList { get => _searchableItemList; set => this.RaiseAndSetIfChanged(ref _searchableItemList, value); }

        /// <summary>
        /// Keyed by the cell (its dimension members), so a newer change of the same cell replaces the older one in a cache.
        /// </summary>
        public override int GetHashCode() => Change?.DimensionMembersIds?.GetHashCode() ?? 0;
    }
}
