/*
 * Reactive view-model state for a write-back panel, built on ReactiveUI. It fixes a connection, a
 * sheet id and its own Guid at construction. It holds boolean condition flags that notify bindings
 * when they change. It keeps two independent stores of cell value change view-models, an
 * observable collection and a keyed SourceCache, and nothing here copies entries between them. The
 * commands are settable slots that this class never creates or invokes.
 */
using System;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Plugins.Business.Connections;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Excel.GUI.Interfaces.ViewModels;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using Splat;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    public class WriteBackViewModel : ReactiveObject, IWriteBackViewModel
    {
        #region Private Data Members

        #region Conditions
        /// <summary>
        /// Backing fields for the condition flags. All start false and are assigned only through
        /// their property setters, so every change raises a notification.
        /// </summary>
        private bool _isBusy;
        private bool _isDiscardingChanges;
        private bool _isReApplyingChanges;
        private bool _isSubmittingChanges;
        private bool _canReApplyChanges;
        private bool _isRegeneratingChanges;
        #endregion

        #region Private Changes Data Members
        /// <summary>
        /// Starts as an empty collection, so Changes is not null unless a caller assigns null.
        /// </summary>
        private IObservableCollection<CellValueChangeViewModel> _cellValueChanges =
            new ObservableCollectionExtended<CellValueChangeViewModel>();
        #endregion

        #endregion

        #region Constructors

        public WriteBackViewModel(Guid guid, DorriliaConnection connection, long sheetId)
        {
            Guid = guid;
            Connection = connection;
            SheetId = sheetId;
        }

        #endregion

        #region Public Data Members

        /// <summary>
        /// Keyed by the hash of each change's Position. Two entries whose positions hash alike
        /// share one key, and the later update replaces the earlier.
        /// </summary>
        public SourceCache<CellValueChangeViewModel, int> Cache { get; set; } = new SourceCache<CellValueChangeViewModel, int>(c=>c.Change.Position.GetHashCode());

        #region Connection

        public DorriliaConnection Connection { get; }
        public long SheetId { get; }

        #endregion

        #region Conditions

        public bool IsBusy
        {
            get => _isBusy;
            // RaiseAndSetIfChanged assigns and notifies only when the value differs, so setting
            // true twice raises one notification.
            set => this.RaiseAndSetIfChanged(ref _isBusy, value);
        }

        public bool IsSubmittingChanges
        {
            get => _isSubmittingChanges;
            set => this.RaiseAndSetIfChanged(ref _isSubmittingChanges, value);
        }

        public bool CanReApplyChanges
        {
            get => _canReApplyChanges;
            set => this.RaiseAndSetIfChanged(ref _canReApplyChanges, value);
        }

        public bool IsReApplyingChanges
        {
            get => _isReApplyingChanges;
            set => this.RaiseAndSetIfChanged(ref _isReApplyingChanges, value);
        }

        public bool IsDiscardingChanges
        {
            get => _isDiscardingChanges;
            set => this.RaiseAndSetIfChanged(ref _isDiscardingChanges, value);
        }

        public bool IsRegeneratingChanges
        {
            get => _isRegeneratingChanges;
            set => this.RaiseAndSetIfChanged(ref _isRegeneratingChanges, value);
        }
        #endregion

        #region Changes

        public IObservableCollection<CellValueChangeViewModel> Changes
        {
            get => _cellValueChanges;
            set => this.RaiseAndSetIfChanged(ref _cellValueChanges, value);
        }

        /// <summary>
        /// None of these commands is assigned in this class, so each stays null until it is set
        /// from outside.
        /// </summary>
        public IReactiveCommand NavigateToCellCommand { get; set; }
        public IReactiveCommand SubmitChangesCommand { get; set; }
        public IReactiveCommand ReApplyChangesCommand { get; set; }
        public IReactiveCommand DiscardChangesCommand { get; set; }
        public IReactiveCommand DisableCellValueChangeCommand { get; set; }
        public IReactiveCommand ReGenerateChangesCommand { get; set; }

        #endregion

        #region Common

        public Guid Guid { get; }
        #endregion

        #endregion
    }
}
