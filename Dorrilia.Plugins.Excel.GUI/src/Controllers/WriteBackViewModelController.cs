using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Hashing;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Messages;
using Dorrilia.Integrations.Excel.Common.Interfaces;
using Dorrilia.Integrations.Excel.Common.Models;
using Dorrilia.Plugins.Business.Models;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Interfaces.ViewModels;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using RestSharp.Extensions;

namespace Dorrilia.Plugins.Excel.GUI.Controllers
{
    /// <summary>
    /// Drives the write-back task pane: wires its commands, keeps the sorted change list in step
    /// with the cache, and reacts to send-and-refresh and regenerate messages for its own
    /// connection only.
    /// </summary>
    public class WriteBackViewModelController : IViewModelController<WriteBackViewModel>
    {
        private readonly IScheduler _scheduler;
        private readonly ISheetRepository _sheetRepository;
        private readonly ICellRepository _cellRepository;
        private readonly IReactiveMessageQueue _messageQueue;


        public WriteBackViewModelController(ISheetRepository sheetRepository,
                                            ICellRepository cellRepository,
                                            IReactiveMessageQueue messageQueue,
                                            IScheduler scheduler)
        {
            _sheetRepository = sheetRepository ?? throw new ArgumentNullException(nameof(sheetRepository));
            _cellRepository = cellRepository ?? throw new ArgumentNullException(nameof(cellRepository));
            _messageQueue = messageQueue ?? throw new ArgumentNullException(nameof(messageQueue));
            _scheduler = scheduler ?? throw new ArgumentNullException(nameof(scheduler));
        }

        /// <summary>
        /// Every message subscription here filters on the view model's connection ID, so several
        /// panes can share one message queue without acting on each other's results.
        /// </summary>
        public void Initialise(WriteBackViewModel viewModel)
        {
            // Set the busy flag when the working flags are set
            viewModel.WhenAny(vm => vm.IsSubmittingChanges,
                              vm => vm.IsDiscardingChanges,
                              vm => vm.IsReApplyingChanges,
                              vm => vm.IsRegeneratingChanges,
                              (s, d, r, g) => s.Value || r.Value || d.Value || g.Value)
                .ObserveOn(_scheduler)
                .Subscribe(o => viewModel.IsBusy = o);

            // Navigate to cell
            viewModel.NavigateToCellCommand = ReactiveCommand.CreateFromTask<CellValueChangeViewModel>(
                                                                             c => ExecuteNavigateToCellAsync(viewModel, c),
                                                                             CanExecuteNavigateToCell(viewModel),
                                                                             _scheduler);

            // Submit changes
            viewModel.SubmitChangesCommand = ReactiveCommand.Create(() => ExecuteSubmitChanges(viewModel),
                                                                    CanExecuteSubmitChanges(viewModel),
                                                                    _scheduler);

            // Re-Apply changes
            viewModel.ReApplyChangesCommand = ReactiveCommand.CreateFromTask(() => ExecuteReApplyChangesAsync(viewModel),
                                                                             CanExecuteReApplyChanges(viewModel));

            // Discard changes
            viewModel.DiscardChangesCommand = ReactiveCommand.CreateFromTask(() => ExecuteDiscardChangesAsync(viewModel),
                                                                             CanExecuteDiscardChanges(viewModel));

            // Disable change
            viewModel.DisableCellValueChangeCommand =
                ReactiveCommand.Create<CellValueChangeViewModel>(c =>
                {
                    c.IsDisabled = !c.IsDisabled;
                });

            // Refresh changes
            viewModel.ReGenerateChangesCommand = ReactiveCommand.Create(() => ExecuteRegenerateChanges(viewModel),
                                                                         CanExecuteExecuteRegenerateChanges(viewModel),
                                                                         _scheduler);

            // Update list
            viewModel.Cache.Connect()
                     .Sort(SortExpressionComparer<CellValueChangeViewModel>.Ascending(c =>
                                                                                          c.Change.Position.Y +
                                                                                          26 *
                                                                                          c.Change.Position.X))
                     .ObserveOn(_scheduler)
                     .Bind(viewModel.Changes)
                     .Subscribe();

            // Handle SendAndRefresh Completing
            _messageQueue.MessageStream<SendAndRefreshCompleteMessage>()
                         .ObserveOn(_scheduler)
                         .Subscribe(m =>
                         {
                             // Are we handling this one?
                             if (m.ConnectionId != viewModel.Connection.ID)
                                 return;

                             // Submission ends here whatever the outcome, so IsBusy drops and the
                             // commands that need a non-busy pane enable again.
                             viewModel.IsSubmittingChanges = false;
                             // If the send and refesh was a success tehn close the pane, if not then send
                             // it back to the user to try and fix
                             if (m.Success)
                             {
                                 // On success the pane closes; on failure it is shown again so the
                                 // user can see the errors against each change.
                                 _messageQueue.Publish(new CloseCustomTaskPaneMessage(viewModel.Guid));
                             }
                             else
                             {
                                 // We need to re-enable the re-apply button if they had triggered
                                 // a re-apply that is what cause the error
                                 viewModel.CanReApplyChanges = true;

                                 // Otherwise the user should see the errors and fix them
                                 _messageQueue.Publish(new ShowCustomTaskPaneMessage(viewModel.Guid));
                             }
                         });

            // Handle SendAndRefreshErrorMessage - this means that the users
            // changes contain errors and need to be corrected. Which means
            // We need to add them back into the UI
            _messageQueue.MessageStream<SendAndRefreshErrorMessage>()
                         .ObserveOn(_scheduler)
                         .Subscribe(m =>
                         {
                             // Are we handling this one?
                             if (m.ConnectionId != viewModel.Connection.ID)
                                 return;

                             //Make sure we know we can reapply changes again.
                             viewModel.CanReApplyChanges = true;

                             // Update the cache values
                             if (m.WriteBackException is null)
                                 return;

                             // CellErrors is keyed by the same hash as Change.DimensionMembersIds
                             // so each cached change can find its error. ToDictionary throws if
                             // two errors hash to the same key.
                             var errorDictionary = m.WriteBackException.CellErrors.ToDictionary(e =>
                                                                                                    new SeedFactorHash<long>(e.DimensionMembers,
                                                                                                                             true,
                                                                                                                             1009,
                                                                                                                             7919),
                                                                                                e => e);
                             // Each cached change is updated independently and in parallel;
                             // UpdateCacheValue touches only the one view model passed to it.
                             Parallel.ForEach(viewModel.Cache.Items, vm => UpdateCacheValue(vm, m.NewValues?.NewValues, errorDictionary));

                             // Reflect the changes back to the spreadsheet for any row disabled any change fixed, removed error
                             _messageQueue.Publish(new WriteBackChangesUpdatedMessage(m.ConnectionId, null));
                         });

            // Handle Changes Updated
            _messageQueue.MessageStream<WriteBackChangesUpdatedMessage>()
                         .ObserveOn(_scheduler)
                         .Subscribe(m =>
                         {
                             // Are we handling this one?
                             if (m.ConnectionId != viewModel.Connection.ID)
                                 return;

                             // The regenerate flag is cleared before the empty check, so an empty
                             // or null changes list still ends the busy state.
                             viewModel.IsRegeneratingChanges = false;
                             // If there are no changes - don't do anything
                             if (m.ChangesList is null || !m.ChangesList.Any())
                                 return;

                             // Update the cached list
                             viewModel.Cache.Edit(updater =>
                             {
                                 // The cache is emptied and refilled inside one Edit, so the bound
                                 // list sees one batch rather than an empty state followed by a
                                 // refill.
                                 viewModel.Cache.Clear();
                                 updater.AddOrUpdate(m.ChangesList.Select(c => new CellValueChangeViewModel(c)));
                             });
                         });
        }

        /// <summary>
        /// Nothing to load beyond what Initialise wires up, so this always reports success.
        /// </summary>
        public async Task<bool> PopulateDataAsync(WriteBackViewModel writeBackViewModel)
        {
            // There isn't any extra data to look up
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Shared guard for submit, re-apply, discard and navigate: false while the list is empty
        /// or any working flag is set.
        /// </summary>
        internal IObservable<bool> HasChangesAndIsNotWorking(WriteBackViewModel viewModel)
        {
            return viewModel.WhenAny(vm => vm.Changes.Count,
                                     vm => vm.IsBusy,
                                     (count, isWorking) => count.Value > 0 && !isWorking.Value);
        }

        #region Submit Changes

        public IObservable<bool> CanExecuteSubmitChanges(WriteBackViewModel viewModel)
        {
            return HasChangesAndIsNotWorking(viewModel);
        }

        public void ExecuteSubmitChanges(WriteBackViewModel viewModel)
        {
            // Set busy flag
            viewModel.IsSubmittingChanges = true;
            _messageQueue.Publish(new SendAndRefreshMessage(new[] { viewModel.Connection.ID },
                                                            viewModel.Cache.Items.Select(vm => vm.Change)));
        }

        #endregion

        #region Re-Generate Changes

        /// <summary>
        /// Regenerate only needs the pane to be idle; unlike the other commands it stays enabled
        /// when there are no changes.
        /// </summary>
        private IObservable<bool> CanExecuteExecuteRegenerateChanges(WriteBackViewModel viewModel)
        {
            return viewModel.WhenAnyValue(vm => vm.IsBusy, o => !o);
        }

        private void ExecuteRegenerateChanges(WriteBackViewModel viewModel)
        {
            // Set busy flag
            viewModel.IsRegeneratingChanges = true;
            _messageQueue.Publish(new ReGenerateChangesMessage(viewModel.Connection.ID));
        }
        #endregion

        #region Update Cache Value

        /// <summary>
        /// Sets error or warning state from the server's errors, then refreshes position and old
        /// value from latestValues. A change missing from latestValues, or whose latest value
        /// already equals its new value, is disabled. When errorCodeDictionary is null the existing
        /// error state is kept.
        /// </summary>
        internal static void UpdateCacheValue(CellValueChangeViewModel cellValueChange,
                                              IReadOnlyDictionary<SeedFactorHash<long>, (ImmutableVector Position, byte OriginalTypeEnum, object NewValue)> latestValues,
                                              Dictionary<SeedFactorHash<long>, CellError> errorCodeDictionary = null)
        {
            // Set the Errors
            if (errorCodeDictionary != null)
            {
                if (errorCodeDictionary.TryGetValue(cellValueChange.Change.DimensionMembersIds, out CellError errorCode))
                    SetErrorWarningStatus(cellValueChange, errorCode);
                else
                    ClearErrorWarningStatus(cellValueChange);
            }

            // The Position and Old Value need to be updated as these could have
            // changed. Changes to cells outside what has been submitted/updated
            // can change the position
            if (latestValues.ContainsKey(cellValueChange.Change.DimensionMembersIds))
            {
                (ImmutableVector position, byte _, object newValue) = latestValues[cellValueChange.Change.DimensionMembersIds];
                // A differing latest value means the edit is still pending, so OldValue becomes
                // the latest sheet value and Position follows the cell if it has moved.
                if (!RangeValuesComparer.AreEqual(newValue, cellValueChange.NewValue))
                {
                    cellValueChange.OldValue = newValue;
                    cellValueChange.Position = position;
                }
                else
                {
                    // The sheet already holds the new value, so there is nothing left to send for
                    // this change.
                    cellValueChange.IsDisabled = true;
                }
            }
            else
            {
                // We did not find the change, it may have return to it's original value
                cellValueChange.IsDisabled = true;
            }
        }

        /// <summary>
        /// CellValueNotChanged is the only code shown as a warning; every other code is an error.
        /// Exactly one of HasError and HasWarning ends up set, and the other's message is blanked.
        /// </summary>
        private static void SetErrorWarningStatus(CellValueChangeViewModel cellValueChange, CellError errorCode)
        {
            // Set the Errors
            cellValueChange.ErrorCode = errorCode.Code;
            switch (errorCode.Code)
            {
                case CellMutationErrorCode.CellValueNotChanged:
                    cellValueChange.HasWarning = true;
                    cellValueChange.WarningMessage = errorCode.Code.ToString().AddSpaces();
                    cellValueChange.HasError = false;
                    cellValueChange.ErrorMessage = string.Empty;
                    break;
                default:
                    cellValueChange.HasError = true;
                    cellValueChange.ErrorMessage = errorCode.Code.ToString().AddSpaces();
                    cellValueChange.HasWarning = false;
                    cellValueChange.WarningMessage = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Used when the server reported errors but none for this change, so any earlier error from
        /// a previous attempt is cleared.
        /// </summary>
        private static void ClearErrorWarningStatus(CellValueChangeViewModel cellValueChange)
        {
            cellValueChange.ErrorCode = null;
            cellValueChange.HasWarning = false;
            cellValueChange.WarningMessage = string.Empty;
            cellValueChange.HasError = false;
            cellValueChange.ErrorMessage = string.Empty;
        }

        #endregion

        #region Re-Apply Changes

        public IObservable<bool> CanExecuteReApplyChanges(WriteBackViewModel viewModel)
        {
            return HasChangesAndIsNotWorking(viewModel);
        }

        /// <summary>
        /// CanReApplyChanges is set false only after ReApplyChangesAsync completes. The busy flag
        /// is reset even when the read or the re-apply throws.
        /// </summary>
        public async Task ExecuteReApplyChangesAsync(WriteBackViewModel viewModel)
        {
            // Set busy flag
            viewModel.IsReApplyingChanges = true;

            try
            {
                // Load the sheet that we will change
                ISheet sheet = await _sheetRepository.Read(viewModel.SheetId);
                // Re-Apply the changes to the sheet
                await _cellRepository.ReApplyChangesAsync(sheet, viewModel.Changes);
                // Clear the flag to re-apply changes
                viewModel.CanReApplyChanges = false;
            }
            finally
            {
                // Clearing this flag drops IsBusy and re-enables the other commands.
                viewModel.IsReApplyingChanges = false;
            }
        }

        #endregion

        #region Discard Changes

        public IObservable<bool> CanExecuteDiscardChanges(WriteBackViewModel viewModel)
        {
            return HasChangesAndIsNotWorking(viewModel);
        }

        /// <summary>
        /// Changes are undone in the sheet first, and only then is the cache cleared; clearing it
        /// empties the bound list, which disables every command guarded by
        /// HasChangesAndIsNotWorking.
        /// </summary>
        public async Task ExecuteDiscardChangesAsync(WriteBackViewModel viewModel)
        {
            // Set busy flag
            viewModel.IsDiscardingChanges = true;

            try
            {
                // Load the sheet that we will change
                ISheet sheet = await _sheetRepository.Read(viewModel.SheetId);
                // First discard any changes
                await _cellRepository.DiscardChangesAsync(sheet, viewModel.Changes);

                viewModel.Cache.Clear();
            }
            finally
            {
                // We are now no longer discarding any changes
                viewModel.IsDiscardingChanges = false;
            }
        }

        #endregion

        #region Navigate to cell

        public IObservable<bool> CanExecuteNavigateToCell(WriteBackViewModel viewModel)
        {
            return HasChangesAndIsNotWorking(viewModel);
        }

        /// <summary>
        /// The sheet is read again from SheetId on each call and the active cell is set from the
        /// change's current Position, which UpdateCacheValue may have moved. Always returns true.
        /// </summary>
        public async Task<bool> ExecuteNavigateToCellAsync(WriteBackViewModel viewModel,
                                                           CellValueChangeViewModel cellValueChange)
        {
            // And check that we load the sheet we are current in (it may have changed while we where showing the changes pane)
            ISheet sheet = await _sheetRepository.Read(viewModel.SheetId);
            await _cellRepository.SetActiveCellPositionAsync(sheet,
                                                             cellValueChange.Position.X,
                                                             cellValueChange.Position.Y);
            return true;
        }

        #endregion
    }
}
