/*
 * Runs the long operations behind a worksheet connection: refresh, write-back, disconnect, sheet
 * rename and reposition, and group sync. Each operation reports progress through the State and
 * Maximum of the IConnectionData passed in. Each Perform method gets its repositories and
 * controllers from KernelFacade and binds them to the connection. It hands the heavy work to
 * ConnectionHelper or the group sync controller. Refresh and group sync also check workspace
 * access and dimension member limits first. Most failures are caught, mapped to a
 * RefreshProgressState, logged, published for writable connections, and end in a false result;
 * PerformWrite instead rethrows. SyncWithSheetAndDorrilia builds the change list that
 * BuildUserFeedbackReport turns into user messages. A static counter shared by all instances
 * decides when keep-authenticated messages are published.
 */
using Dorrilia.Authentication.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorrilia.CoreLib.Hashing;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Exceptions;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Integrations.Connection.Models;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Business.Exceptions;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Business.Messages;
using Dorrilia.Plugins.Business.Repository;
using Dorrilia.Plugins.Data.Quatavio.Repositories;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Dorrilia.Plugins.Excel.GUI.Controllers;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Modules;
using Module = Dorrilia.Plugins.Data.Models.Module;
using Dorrilia.Plugins.GUI.Interfaces;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;
using Dorrilia.Extensions;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Core.WPF.UI.Commands;
using Dorrilia.Core.WPF.UI.ViewModels;
using ExcelDna.Integration;
using System.Net;
using ConnectionChangeType = Dorrilia.Integrations.Connection.ChangeType;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    public class BaseProgressViewModel : BaseViewModel, IProgressViewModel
    {
        /// <summary>
        /// Source of every repository and controller used here. It is not readonly, and the
        /// parameterless constructor leaves it null. That is why each Perform method returns false
        /// at once when it is null.
        /// </summary>
        protected IKernelFacade KernelFacade;
        protected readonly IConnectedWorkbooksRepository ConnectedWorkbooksRepository;
        protected readonly IConnectedWorksheetRepository ConnectedWorksheetRepository;
        protected IExcelConnection _excelConnection;
        protected IWorkbookSettings _settings;
        protected int _dimMemberLimit;
        /// <summary>
        /// Static, so one logger is shared by every instance and derived class.
        /// </summary>
        protected static ILoggingProxy _log = new LoggingFactory<BaseProgressViewModel>().Create();
        protected IReactiveMessageQueue _messageQueue;
        private bool _inProgress;
        /// <summary>
        /// Cancel calls Cancel on this source, but nothing in this class assigns it. Until a
        /// derived class sets it, Cancel has no effect.
        /// </summary>
        protected CancellationTokenSource _cts;
        /// <summary>
        /// Awaited in SyncWithSheetAndDorrilia after the sync step. The sync goes on whatever bool
        /// it returns, so the validator can stop the flow only by throwing. It is also handed the
        /// token source, so it can cancel the whole operation.
        /// </summary>
        private readonly Func<IConnectionData, INamedRangeRepository, CancellationTokenSource, Task<bool>> _validateConnectionDataLimit;
        /// <summary>
        /// Process-wide count of open WithKeepAuthenticated scopes. It is static and changed only
        /// through Interlocked, so overlapping scopes from any instance share it.
        /// </summary>
        private static int _withKeepAuthenticatedEntriesCount = 0;

        /// <summary>
        /// Emits true each time SyncWithSheetAndDorrilia passes the data limit check.
        /// </summary>
        private readonly Subject<bool> _bringToFrontObservableStream = new Subject<bool>();

        /// <summary>
        /// Creates only CancelCommand; every injected dependency stays null. Perform methods on
        /// such an instance return false at their KernelFacade guard.
        /// </summary>
        public BaseProgressViewModel()
        {
            // The command's CanExecute follows InProgress, so Cancel is offered only while an
            // operation is marked as running.
            CancelCommand = new RelayCommand(x => { Cancel(); }, CanExecute_Cancel);
        }

        /// <summary>
        /// Raised only through CallWriteComplete, which derived classes call with the final state.
        /// </summary>
        public event OnProgressCompleteEvent Complete;

        /// <summary>
        /// Exposes the subject read-only, so subscribers cannot push values into it.
        /// </summary>
        public IObservable<bool> BringToFrontObservableStream => _bringToFrontObservableStream;

        /// <summary>
        /// Chains to the parameterless constructor so CancelCommand exists here as well. The
        /// facade, Excel connection, settings, validator and message queue are required, but the
        /// two repositories may be null. ConnectedWorksheetRepository is used without a null check
        /// in PerformRefresh, PerformDisconnect and PerformWrite.
        /// </summary>
        public BaseProgressViewModel(IKernelFacade kernelFacade,
            IConnectedWorkbooksRepository connectedWorkbooksRepository,
            IConnectedWorksheetRepository connectedWorksheetRepository,
            IExcelConnection excelConnection,
            IWorkbookSettings settings,
            IReactiveMessageQueue messageQueue,
            Func<IConnectionData, INamedRangeRepository, CancellationTokenSource, Task<bool>> validateConnectionDataLimit,
            int dimMemberLimit) : this()
        {
            KernelFacade = kernelFacade ?? throw new ArgumentNullException(nameof(kernelFacade));
            ConnectedWorkbooksRepository = connectedWorkbooksRepository;
            ConnectedWorksheetRepository = connectedWorksheetRepository;
            _excelConnection = excelConnection ?? throw new ArgumentNullException(nameof(excelConnection));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _validateConnectionDataLimit = validateConnectionDataLimit ?? throw new ArgumentNullException("ValidateConnectionData");
            _messageQueue = messageQueue ?? throw new ArgumentNullException("MessageQueue");
            // Used as a strict upper bound in DimensionMemberCountsOK. With a limit of 1000, a
            // dimension of 1000 members passes and one of 1001 fails.
            _dimMemberLimit = dimMemberLimit;
        }

        /// <summary>
        /// Brings the connection up to date from the sheet and then from the server, validates the
        /// data limit, and notifies subscribers. It then requires every active page dimension to
        /// have a selected member and returns the change report. It catches nothing except to log,
        /// so every failure reaches the caller. In PerformRefresh the catch chain there maps each
        /// failure to a state.
        /// </summary>
        public async Task<List<ConnectionChange>> SyncWithSheetAndDorrilia(IConnectionData data, INamedRangeRepository rangeRepo, ICellRepository cellRepo, CellFactory cellFactory, CancellationToken ct, CancellationTokenSource cancellationTokenSource)
        {

            // The workspace repository is used unbound. The other five are bound to this
            // connection before they are passed to the server sync.
            var workspaceRepo = KernelFacade.FetchWorkspaceRepository();
            var modelRepo = KernelFacade.FetchModelRepository().BindTo(data.Connection);
            var moduleRepo = KernelFacade.FetchModuleRepository().BindTo(data.Connection);
            var dimensionRepo = KernelFacade.FetchDimensionRepository().BindTo(data.Connection);
            var dimensionMemberRepo = KernelFacade.FetchDimensionMemberRepository().BindTo(data.Connection);
            var lineItemRepo = KernelFacade.FetchLineItemRepository().BindTo(data.Connection);
            // Only view connections get a view repository; for query connections the sync receives
            // null.
            BoundViewRepository viewRepo = null;
            if (data.Connection is ViewConnection viewDataConnection)
            {
                viewRepo = KernelFacade.FetchViewRepository().BindTo(viewDataConnection);
            }

            // The sheet is read into the connection before the server sync, so the comparison with
            // the server starts from what the user has in the sheet.
            await ConnectionHelper.SyncConnectionWithSheet(rangeRepo, cellRepo, cellFactory, data.Connection, data.Sheet);
            data.State = RefreshProgressState.SyncingDorriliaDataWithQUATAVIO;

            try
            {
                // The first flag is the insert-new-members setting. The second is also true for a
                // multi-sheet, group-synchronised connection. For example, with the setting off on
                // a grouped multi-sheet connection, the flags are false and true.
                await ConnectionHelper.SynchroniseConnectionWithQUATAVIO(data.Connection, workspaceRepo, modelRepo, moduleRepo,
                    dimensionRepo, dimensionMemberRepo, lineItemRepo, viewRepo, _settings.InsertNewMembersOnRefresh,
                    _settings.InsertNewMembersOnRefresh || (data.Connection.IsMultiSheet && data.Connection.IsGroupSynchronized),
                    ct, data.DimensionsAndMembers);

            }
            catch (Exception e)
            {
                // Logged at Info level and rethrown unchanged, so the caller's catch chain still
                // picks the state from the exception type.
                _log.Info("BaseProgressViewModel.PerformRefresh SynchroniseConnectionWithQUATAVIO threw an exception: " + e.Message);
                throw;
            }


            // Checked before the data limit validation, so a cancelled refresh does not run the
            // validator.
            ct.ThrowIfCancellationRequested();

            await _validateConnectionDataLimit(data, rangeRepo, cancellationTokenSource);
            // Emits before the next cancellation check, so subscribers are signalled even if the
            // operation is cancelled right after.
            _bringToFrontObservableStream.OnNext(true);
            ct.ThrowIfCancellationRequested();

            data.State = RefreshProgressState.GeneratingReport;

            // Lazy query of the dimensions whose active page member is null. It is enumerated once
            // by Any and again when building the exception.
            var dimensions = data.Connection.ActivePageMemberByDimID.Where(x => x.Value == null).Select(x => x.Key);

            if (dimensions.Any())
            {
                // Each missing ID is wrapped in a Dimension carrying only that ID. PerformRefresh
                // maps this exception to ActivePageItemMemberNotFound.
                throw new NoDimensionMemberSelectedException(dimensions.Select(x => new Dimension { ID = x }));
            }
            return data.Connection.GenerateChangeReport(false);
        }

        /// <summary>
        /// Returns true only when the refresh completes and the connection is saved. Refused
        /// access, an exceeded member limit and major changes each set a state and return false.
        /// Exceptions are caught and mapped to a state. When changes is null, this method runs
        /// SyncWithSheetAndDorrilia first. Otherwise it trusts that the caller already did and
        /// skips straight to the feedback report.
        /// </summary>
        public async Task<bool> PerformRefresh(IConnectionData data,
             INamedRangeRepository rangeRepo,
            ICellRepository cellRepo,
            ISheetRepository sheetRepo,
            CellFactory cellFactory,
            IConnectedWorksheetRepository connectedWorksheetRepository,
            CancellationToken ct,
            CancellationTokenSource cancellationTokenSource,
            IWorkspaceAccessProvider workspaceAccessProvider,
            List<ConnectionChange> changes = null,
            RemoveAutoFilterOnRefreshFeatureToggle removeAutoFilterOnRefresh = null)
        {
            // Null data or an unconfigured instance gives false with no state change and no log
            // entry.
            if (data == null || KernelFacade == null) { return false; }

            // Put back at the end only after a caught exception. The early false returns inside
            // the try do not reach that restore.
            var priorLastRefreshed = data.Connection.LastRefreshed;

            try
            {
                // Thrown rather than returned, so the WorkSheetLocked catch sets the state and
                // publishes the message.
                if (_excelConnection.IsActiveSheetLocked)
                {
                    throw new WorkSheetLockedException(data.Sheet.Name);
                }

                // These bindings run before the access check, so they happen even when the refresh
                // is then refused. Their return values are not kept.
                var _ = KernelFacade.FetchWorkspaceRepository();
                KernelFacade.FetchModelRepository().BindTo(data.Connection);
                KernelFacade.FetchModuleRepository().BindTo(data.Connection);
                KernelFacade.FetchDimensionRepository().BindTo(data.Connection);
                KernelFacade.FetchDimensionMemberRepository().BindTo(data.Connection);
                KernelFacade.FetchLineItemRepository().BindTo(data.Connection);
                IQSRRepository<CellData> cellDataRepo;

                // Any connection that is not a QueryConnection is treated as a view. The as-cast
                // yields null for any other connection type.
                if (data.Connection is QueryConnection queryDataConnection)
                {
                    cellDataRepo = KernelFacade.FetchCellDataRepository().BindTo(queryDataConnection);
                }
                else
                {
                    cellDataRepo = KernelFacade.FetchViewRepository().BindTo(data.Connection as ViewConnection);
                    KernelFacade.FetchViewRepository().BindTo(data.Connection as ViewConnection);
                }


                // The progress range is two steps wider when changes is null, because
                // SyncWithSheetAndDorrilia then runs inside this refresh (31 steps rather than
                // 29).
                data.Maximum = changes == null ? 31 : 29;
                // The step shown while workspace access is checked; later assignments replace it
                // as the refresh moves on.
                data.State = RefreshProgressState.CheckingUserAccess;

                //Check user has access to connection workspace
                if (!workspaceAccessProvider.CheckUserAccess(data.Connection))
                {
                    // Access refusal is reported through state and log only; nothing is published
                    // on the message queue.
                    data.State = RefreshProgressState.UserDoesNotHaveAccess;
                    _log.Info("BaseProgressViewModel.PerformRefresh returned false: User does not have access");
                    return false;
                }

                // On failure the out state is DimensionMembersLimitExceeded; on success it stays
                // Unknown and is not used.
                if (!DimensionMemberCountsOK(data.Connection, out var state))
                {
                    data.State = state;
                    _log.Info("BaseProgressViewModel.PerformRefresh returned false: Dimension member limit exceeded");
                    return false;
                }
                // Last cancellation point before the possibly long server sync.
                ct.ThrowIfCancellationRequested();
                if (changes == null)
                {
                    // Only when the caller supplied no changes; a caller-supplied list skips the
                    // sheet and server sync entirely.
                    changes = await SyncWithSheetAndDorrilia(data, rangeRepo, cellRepo, cellFactory, ct, cancellationTokenSource);
                    //major changes are things users can't fix, like a module being deleted or something
                    if (data.Connection.CheckMajorChanges(changes))
                    {
                        // Built before returning, so the user still gets the messages and any
                        // DataIsNotWritable state for the blocking changes.
                        BuildUserFeedbackReport(data, changes);
                        _log.Info("BaseProgressViewModel.PerformRefresh returned false: connection changes are not ok");
                        return false;
                    }
                }
                // On the path without major changes this is the only report built. Messages added
                // here decide between Completed and CompleteWithWarnings later. Any State it sets
                // is replaced by the next assignment.
                BuildUserFeedbackReport(data, changes);
                ct.ThrowIfCancellationRequested();
                data.State = RefreshProgressState.ValidatingConnection;
                // A null feature toggle means the auto filter is left in place, because the flag
                // falls back to false.
                await ConnectionHelper.Refresh(data.Sheet,
                    data.Connection,
                    rangeRepo,
                    cellRepo,
                    cellDataRepo,
                    cellFactory,
                    sheetRepo,
                    _settings,
                    connectedWorksheetRepository,
                    ct,
                    _excelConnection,
                    data,
                    removeAutoFilterOnRefresh?.FeatureValue ?? false);
                ct.ThrowIfCancellationRequested();
                // Any message gathered during this refresh, including those from the feedback
                // report, turns the final state into CompleteWithWarnings.
                if (data.Messages != null && data.Messages.Any())
                {
                    data.State = RefreshProgressState.CompleteWithWarnings;
                }
                else
                {
                    data.State = RefreshProgressState.Completed;
                }
                // Persisted only after the sheet refresh finished. NeedsRefresh is cleared and the
                // connection is saved under the sheet ID through the field repository, not the
                // connectedWorksheetRepository parameter.
                data.Connection.SetPersistentData();
                data.Connection.NeedsRefresh = false;
                ConnectedWorksheetRepository.SaveWorksheetConnectionData(data.Sheet.ID, data.Connection);

                // Only refreshes flagged as started from the UI announce completion on the message
                // queue.
                if (FromUi)
                {
                    _messageQueue.Publish(new OnConnectionRefreshedMessage(data.Connection.Guid));
                }

                _log.Info("BaseProgressViewModel.PerformRefresh returned true");

                return true;
            }
            catch (OperationCanceledException ex)
            {
                // The catches run top to bottom, so the specific exception types must stay above
                // the AggregateException and Exception catches. TaskCanceledException derives from
                // OperationCanceledException and lands here too.
                PublishException(data, RefreshProgressState.Cancelled, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_Cancelled, UIStrings.ProgressMessage_Refresh));
            }
            catch (NamedRangeNotFoundException ex)
            {
                PublishException(data, RefreshProgressState.NamedRangeMissing, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_NamedRangeError, UIStrings.ProgressMessage_Refresh));
            }
            catch (WorkSheetLockedException ex)
            {
                PublishException(data, RefreshProgressState.WorkSheetLocked, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_WorksheetLockedError, UIStrings.ProgressMessage_Refresh));
            }
            catch (DuplicateMemberIDException ex)
            {
                PublishException(data, RefreshProgressState.DuplicateMemberID, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_DuplicateMemberIDError, UIStrings.ProgressMessage_Refresh));
            }
            catch (DuplicateAxisInViewException ex)
            {
                // Unlike its neighbours, a duplicate axis only sets the state and logs; nothing is
                // published.
                data.State = RefreshProgressState.ViewDuplicateAxisDimensions;
                _log.Error("RefreshProgressViewModel Start ec: " + ex.Message);
            }
            catch (NoDimensionMembersAvailableException ex)
            {
                // A missing set of dimension members is reported to the user as a permission
                // problem.
                PublishException(data, RefreshProgressState.UserDoesNotHaveAccess, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_PermissionDenied, UIStrings.ProgressMessage_Refresh));
            }
            catch (NoDimensionAvailableException ex)
            {
                PublishException(data, RefreshProgressState.FailedToRetrieveDimensionMemberCount, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_DimensionCountError, UIStrings.ProgressMessage_Refresh));
            }
            catch (NoDimensionMemberSelectedException ex)
            {
                PublishException(data, RefreshProgressState.ActivePageItemMemberNotFound, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_ActivePageMemberUnavailableError, UIStrings.ProgressMessage_Refresh));
            }
            catch (RowLimitExceededException ex)
            {
                PublishException(data, RefreshProgressState.RowLimitExceeded, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_RowLimitExceeded, UIStrings.ProgressMessage_Refresh));
            }
            catch (ColumnLimitExceededException ex)
            {
                PublishException(data, RefreshProgressState.ColumnLimitExceeded, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_ColumnLimitExceeded, UIStrings.ProgressMessage_Refresh));
            }
            catch (CellLimitExceededException ex)
            {
                PublishException(data, RefreshProgressState.CellLimitExceeded, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_CellLimitExceeded, UIStrings.ProgressMessage_Refresh));
            }
            catch (WebException ex) when (ex.Message.Contains(@"HttpStatusCode was NotFound"))
            {
                // Only web exceptions whose message contains that text are treated as lost access.
                // Any other WebException falls through to the general catch.
                PublishException(data, RefreshProgressState.UserDoesNotHaveAccess, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_PermissionDenied, UIStrings.ProgressMessage_Refresh));
            }
            catch (AggregateException ex)
            {
                // The state becomes ViewDuplicateAxisDimensions only when every inner exception is
                // exactly DuplicateAxisInViewException, matched by exact type, not subclass. With
                // one duplicate-axis error and one timeout inside, the state stays
                // ExceptionErrorRefreshing. An empty inner list makes All true.
                data.State = RefreshProgressState.ExceptionErrorRefreshing;
                var errors = ex.InnerExceptions.ToList();
                errors.ForEach(e => _log.Error("RefreshProgressViewModel Start  Aggregate Exceptions: " + e.Message));
                if (errors.All(e => e.GetType() == typeof(DuplicateAxisInViewException)))
                {
                    data.State = RefreshProgressState.ViewDuplicateAxisDimensions;
                }
            }
            catch (Exception ex)
            {
                // The final catch for anything not matched above; the state is set and logged, but
                // nothing is published.
                data.State = RefreshProgressState.ExceptionErrorRefreshing;
                _log.Error("RefreshProgressViewModel Start ec: " + ex.Message);
            }

            // Reached only after a caught exception; the LastRefreshed value from before the
            // refresh is put back.
            data.Connection.LastRefreshed = priorLastRefreshed;
            return false;
        }

        /// <summary>
        /// Marks the worksheet as no longer connected. A sheet the repository does not track still
        /// ends Completed with true. Only an exception from the repository gives
        /// ExceptionErrorRefreshing and false.
        /// </summary>
        public async Task<bool> PerformDisconnect(IConnectionData data, INamedRangeRepository rangeRepo,
            CancellationToken ct, List<ConnectionChange> changes = null)
        {
            if (data == null || KernelFacade == null)
            {
                return false;
            }

            try
            {
                // Two steps, shown as Disconnecting and then Completed.
                data.Maximum = 2;
                data.State = RefreshProgressState.Disconnecting;
                // The lookup uses the sheet ID, so a missing entry simply skips the disconnect
                // call.
                if (ConnectedWorksheetRepository.TryGetConnectedWorksheet(data.Sheet.ID, out var worksheet))
                {
                    ConnectedWorksheetRepository.DisconnectWorksheet(worksheet);
                }

                data.State = RefreshProgressState.Completed;

                return true;
            }
            catch (Exception ex)
            {
                data.State = RefreshProgressState.ExceptionErrorRefreshing;
                _log.Error("RefreshProgressViewModel Start ec: " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Move and rename worksheets that have been added or removed from the current connection.
        /// </summary>
        /// <param name="data">ConnectionData of connection</param>
        /// <param name="sheetRepo">ISheetRepository for current connection</param>
        /// <param name="groupTracker">A sheet and connection tracker</param>
        /// <param name="connectionGroup">The set of current connections</param>
        /// <param name="groupStartingIndex">Start index for the first sheet in the connection group</param>
        /// <param name="ct">CancellationToken</param>
        /// <param name="UpdateGroup">Function to update connections in group</param>
        /// <returns>A boolean value if move and rename was successful</returns>
        public async Task<bool> PerformRenameAndReposition(IConnectionData data, ISheetRepository sheetRepo,
            IConnectionGroupTracker groupTracker, List<DorriliaConnection> connectionGroup, int groupStartingIndex, CancellationToken ct, Func<Guid?, Task> UpdateGroup = null)
        {
            // Renames the group's sheets to match their page member combinations and moves them
            // into place from groupStartingIndex. Nothing is read from or synced with the server.
            // The exception mapping is the same as PerformRefresh's, without a LastRefreshed
            // restore.
            if (data == null || KernelFacade == null)
            {
                return false;
            }

            try
            {
                // Same lock check as refresh, raised as an exception so the catch chain reports
                // it.
                if (_excelConnection.IsActiveSheetLocked)
                {
                    throw new WorkSheetLockedException(data.Sheet.Name);
                }
                IGroupSyncController groupSyncController = KernelFacade.GroupSyncController;
                // Three steps: reading page members, repositioning, completion.
                data.Maximum = 3;
                data.State = RefreshProgressState.RequestingDorriliaSelectedPageMembers;

                IEnumerable<ISheet> sheets = await sheetRepo.Read();
                // With a non-empty group, the combinations come from its first connection; an
                // empty group falls back to this connection. A null group throws and ends as
                // ExceptionErrorRefreshing.
                var allSelectedPageMembers = (connectionGroup.Count > 0) ? connectionGroup[0].GetAllSelectedPageMemberCombinations() : data.Connection.GetAllSelectedPageMemberCombinations();

                // The sheet metadata is taken from this connection's data. The second value
                // returned by RenameExistingSheets is not used here.
                var (connectionSheets, _) = await groupSyncController.RenameExistingSheets(allSelectedPageMembers, connectionGroup, sheets.ToList(), new SheetMetadata(data.Sheet.ID, data.SheetPrefix, data.ConnectionColor, data.Sheet.Name));

                data.State = RefreshProgressState.RepositionSheets;
                // Cancellation is checked only after this call, so a cancelled run may already
                // have moved the sheets.
                await groupSyncController.RePositionSheets(connectionSheets.ToList(), groupStartingIndex);
                ct.ThrowIfCancellationRequested();

                data.State = RefreshProgressState.Completed;
                // The returned task is not awaited. Completed and true are returned without
                // waiting for the group update, and its later exceptions are not seen here.
                UpdateGroup?.Invoke(data.Connection.GroupId);

                _log.Info("BaseProgressViewModel.PerformRenameAndReposition returned true");

                return true;
            }
            catch (OperationCanceledException ex)
            {
                // Same mapping as in PerformRefresh. Because nothing here changes LastRefreshed,
                // nothing is restored.
                PublishException(data, RefreshProgressState.Cancelled, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_Cancelled, UIStrings.ProgressMessage_Refresh));
            }
            catch (NamedRangeNotFoundException ex)
            {
                PublishException(data, RefreshProgressState.NamedRangeMissing, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_NamedRangeError, UIStrings.ProgressMessage_Refresh));
            }
            catch (WorkSheetLockedException ex)
            {
                PublishException(data, RefreshProgressState.WorkSheetLocked, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_WorksheetLockedError, UIStrings.ProgressMessage_Refresh));
            }
            catch (DuplicateMemberIDException ex)
            {
                PublishException(data, RefreshProgressState.DuplicateMemberID, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_DuplicateMemberIDError, UIStrings.ProgressMessage_Refresh));
            }
            catch (DuplicateAxisInViewException ex)
            {
                data.State = RefreshProgressState.ViewDuplicateAxisDimensions;
                _log.Error("RefreshProgressViewModel Start ec: " + ex.Message);
            }
            catch (NoDimensionMembersAvailableException ex)
            {
                PublishException(data, RefreshProgressState.UserDoesNotHaveAccess, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_PermissionDenied, UIStrings.ProgressMessage_Refresh));
            }
            catch (NoDimensionAvailableException ex)
            {
                PublishException(data, RefreshProgressState.FailedToRetrieveDimensionMemberCount, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_DimensionCountError, UIStrings.ProgressMessage_Refresh));
            }
            catch (NoDimensionMemberSelectedException ex)
            {
                PublishException(data, RefreshProgressState.ActivePageItemMemberNotFound, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_ActivePageMemberUnavailableError, UIStrings.ProgressMessage_Refresh));
            }
            catch (RowLimitExceededException ex)
            {
                PublishException(data, RefreshProgressState.RowLimitExceeded, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_RowLimitExceeded, UIStrings.ProgressMessage_Refresh));
            }
            catch (ColumnLimitExceededException ex)
            {
                PublishException(data, RefreshProgressState.ColumnLimitExceeded, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_ColumnLimitExceeded, UIStrings.ProgressMessage_Refresh));
            }
            catch (CellLimitExceededException ex)
            {
                PublishException(data, RefreshProgressState.CellLimitExceeded, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_CellLimitExceeded, UIStrings.ProgressMessage_Refresh));
            }
            catch (WebException ex) when (ex.Message.Contains(@"HttpStatusCode was NotFound"))
            {
                PublishException(data, RefreshProgressState.UserDoesNotHaveAccess, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_PermissionDenied, UIStrings.ProgressMessage_Refresh));
            }
            catch (AggregateException ex)
            {
                data.State = RefreshProgressState.ExceptionErrorRefreshing;
                var errors = ex.InnerExceptions.ToList();
                errors.ForEach(e => _log.Error("RefreshProgressViewModel Start  Aggregate Exceptions: " + e.Message));
                if (errors.All(e => e.GetType() == typeof(DuplicateAxisInViewException)))
                {
                    data.State = RefreshProgressState.ViewDuplicateAxisDimensions;
                }
            }
            catch (Exception ex)
            {
                data.State = RefreshProgressState.ExceptionErrorRefreshing;
                _log.Error("RefreshProgressViewModel Start ec: " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Perform sheet group sync in progress modal. 
        /// Ensures new sheets are created and that sheets that no longer share a page member id with the parent are orphaned.
        /// A group sync consists of:  
        /// - Synchronizing data from dorrilia to the current connection
        /// - Synchronizing newly selected page members id's, if necessary
        /// - Transforming orphaned sheets
        /// - Creating new sheets
        /// - Renaming existing and new sheets if necessary
        /// - Relocating sheets, in the case that new page selections happen, or removed page selections exist
        /// </summary>
        /// <param name="data"> The current connections connection data</param>
        /// <param name="rangeRepo">INamedRangeRepository of connection</param>
        /// <param name="cellRepo">ICellRepository of connection</param>
        /// <param name="sheetRepo">ISheetRepository of connection</param>
        /// <param name="cellFactory">CellFactory of connection</param>
        /// <param name="connectedWorksheetRepository">IConnection of connection</param>
        /// <param name="connectionTracker">IConnectionGroupTracker of all connections</param>
        /// <param name="ct">CancellationToken</param>
        /// <param name="currentPageMembers">The current selected pageMembers</param>
        /// <param name="startingCell">Starting cell of write operations</param>
        /// <param name="workspaceAccessProvider">IWorkspaceAccessProvider</param>
        /// <param name="changes">Any changes in connection?</param>
        /// <param name="UpdateGroup">Function to update connection group</param>
        /// <returns>A boolean value for if performing full group sync was successful</returns>
        public async Task<bool> PerformGroupSync(IConnectionData data, INamedRangeRepository rangeRepo,
            ICellRepository cellRepo, ISheetRepository sheetRepo, CellFactory cellFactory, IConnectedWorksheetRepository connectedWorksheetRepository, IConnectionGroupTracker connectionTracker,
            CancellationToken ct, IEnumerable<IDictionary<long, IDimensionMetaData>> currentPageMembers, ImmutableVector startingCell, IWorkspaceAccessProvider workspaceAccessProvider, List<ConnectionChange> changes = null, Func<Guid?, Task> UpdateGroup = null)
        {
            // Rebuilds a sheet group after its page selection changes. It syncs the parent
            // connection when no changes were supplied. It unlinks sheets whose page member
            // combination is gone and renames the remaining ones. It writes new sheets for added
            // combinations through PerformWrite and then repositions everything. Errors are mapped
            // to states as in PerformRefresh.
            if (data == null || KernelFacade == null)
            {
                return false;
            }

            // Put back after any caught exception, as in PerformRefresh.
            var priorLastRefreshed = data.Connection.LastRefreshed;

            try
            {
                if (_excelConnection.IsActiveSheetLocked)
                {
                    throw new WorkSheetLockedException(data.Sheet.Name);
                }

                // Bound for use in the server sync below; query and view connections differ only
                // in which extra repository is bound.
                var workspaceRepo = KernelFacade.FetchWorkspaceRepository();
                var modelRepo = KernelFacade.FetchModelRepository().BindTo(data.Connection);
                var moduleRepo = KernelFacade.FetchModuleRepository().BindTo(data.Connection);
                var dimensionRepo = KernelFacade.FetchDimensionRepository().BindTo(data.Connection);
                var dimensionMemberRepo = KernelFacade.FetchDimensionMemberRepository().BindTo(data.Connection);
                var lineItemRepo = KernelFacade.FetchLineItemRepository().BindTo(data.Connection);
                ISheetTabStyleController sheetTabStyleController = KernelFacade.SheetTabStyleController;
                IGroupSyncController groupSyncController = KernelFacade.GroupSyncController;
                BoundViewRepository viewRepo = null;
                // The group's connections come from the tracker's second tuple item. It is copied
                // to a list because it is passed several times below.
                List<DorriliaConnection> fullConnectionGroup = connectionTracker.GetGroupedConnectionsByConnection(data.Connection).Item2.ToList();
                // Holds the Guid of each connection in the group, as it was before the sync.
                List<Guid> currentSelectedPageMembersIds = fullConnectionGroup.Select(i => i.Guid).ToList();
                // For a query connection the bound cell data repository is not kept. For a view,
                // the second binding is the one kept as viewRepo.
                if (data.Connection is QueryConnection queryDataConnection)
                {
                    KernelFacade.FetchCellDataRepository().BindTo(queryDataConnection);
                }
                else
                {
                    KernelFacade.FetchViewRepository().BindTo(data.Connection as ViewConnection);
                    viewRepo = KernelFacade.FetchViewRepository().BindTo(data.Connection as ViewConnection);
                }

                // Same progress width as PerformRefresh, two steps wider when the sync below has
                // to run.
                data.Maximum = changes == null ? 31 : 29;
                data.State = RefreshProgressState.CheckingUserAccess;

                //Check user has access to connection workspace
                if (!workspaceAccessProvider.CheckUserAccess(data.Connection))
                {
                    data.State = RefreshProgressState.UserDoesNotHaveAccess;
                    _log.Info("BaseProgressViewModel.PerformGroupSync returned false: User does not have access");
                    return false;
                }

                // Same member limit gate as PerformRefresh, run before any sheet is touched.
                if (!DimensionMemberCountsOK(data.Connection, out var state))
                {
                    data.State = state;
                    _log.Info("BaseProgressViewModel.PerformGroupSync returned false: Dimension member limit exceeded");
                    return false;
                }

                ct.ThrowIfCancellationRequested();

                if (changes == null)
                {
                    // This inline sync does less than SyncWithSheetAndDorrilia. It skips the data
                    // limit validation, the bring-to-front signal, the active page member check
                    // and the change report. It also does not pass DimensionsAndMembers.
                    await ConnectionHelper.SyncConnectionWithSheet(rangeRepo, cellRepo, cellFactory, data.Connection, data.Sheet);
                    data.State = RefreshProgressState.SyncingDorriliaDataWithQUATAVIO;

                    try
                    {
                        // Passes true for the flag that SyncWithSheetAndDorrilia sets only for
                        // inserting or group-synchronised connections.
                        await ConnectionHelper.SynchroniseConnectionWithQUATAVIO(data.Connection,workspaceRepo, modelRepo, moduleRepo,
                            dimensionRepo, dimensionMemberRepo, lineItemRepo, viewRepo, _settings.InsertNewMembersOnRefresh, true,
                            ct);
                    }
                    catch (Exception e)
                    {
                        // Logged and rethrown so the outer catch chain still chooses the state.
                        _log.Info("BaseProgressViewModel.PerformGroupSync SynchroniseConnectionWithQUATAVIO threw an exception: " + e.Message);
                        throw;
                    }

                    ct.ThrowIfCancellationRequested();
                }

                data.State = RefreshProgressState.RequestingDorriliaSelectedPageMembers;
                // Uses every page member combination after the sync. PerformRenameAndReposition
                // uses only the selected combinations.
                IEnumerable<IDictionary<long, IDimensionMetaData>> syncedSelectedPageMembers = data.Connection.GetAllPageMemberCombinations();
                // The workbook name is passed on to AddNewPages.
                string workbookName = _excelConnection.GetNameOfActiveWorkbook();
                IEnumerable<ISheet> sheets = await sheetRepo.Read();
                // The start index is computed from the sheets and group as they were before any
                // unlink, rename or add.
                int groupStartingIndex = await sheetTabStyleController.GroupStartIndex(currentPageMembers, fullConnectionGroup, sheets.ToList(), sheetRepo, connectionTracker);
                // The cast assumes the tracker also implements IConnectionSheetTracker; otherwise
                // an InvalidCastException ends as ExceptionErrorRefreshing. The TryGet result is
                // discarded, so parentMetaData may be left at its default.
                _ = ((IConnectionSheetTracker)connectionTracker).TryGetSheetMetaData(data.Connection.Guid, out var parentMetaData);

                IEnumerable<IDictionary<long, IDimensionMetaData>> addedPageMembers = new List<IDictionary<long, IDimensionMetaData>>();
                IEnumerable<IDictionary<long, IDimensionMetaData>> deletedPageMembers = new List<IDictionary<long, IDimensionMetaData>>();
                // The key counts of the first combinations are compared. Equal counts give set
                // differences both ways. A changed count means a page dimension was added or
                // removed, so every new combination counts as added and every old one as deleted.
                // An empty combination list makes FirstOrDefault null and throws.
                if (syncedSelectedPageMembers.FirstOrDefault().Keys.Count() == currentPageMembers.FirstOrDefault().Keys.Count()) //check if user has removed a pageDim
                {
                    addedPageMembers = groupSyncController.PageMembersExcept(syncedSelectedPageMembers, currentPageMembers);
                    deletedPageMembers = groupSyncController.PageMembersExcept(currentPageMembers, syncedSelectedPageMembers);
                }
                else
                {
                    addedPageMembers = syncedSelectedPageMembers;
                    deletedPageMembers = currentPageMembers;
                }

                // Sheets whose combinations were deleted are unlinked from the group. The returned
                // connections are the ones still treated as group members for renaming.
                List<DorriliaConnection> transformedConnections = await groupSyncController.UnlinkPages(
                    deletedPageMembers,
                    currentPageMembers,
                    currentSelectedPageMembersIds,
                    sheets.ToList(),
                    fullConnectionGroup);

                // The second tuple value from the rename is not used.
                var (connectionSheets, _) = await groupSyncController.RenameExistingSheets(syncedSelectedPageMembers, transformedConnections, sheets.ToList(), parentMetaData); //sheets that were connections in the group, uses the remaining selectedPageMembers to rename the sheets, if necessary.
                data.State = RefreshProgressState.CreatingNewSheetsAndWritingData;

                // PerformWrite is passed as the callback that fills each new sheet. An exception
                // it throws propagates into this method's catch chain.
                IList<(ISheet, int)> newConnectionSheets = await groupSyncController.AddNewPages(addedPageMembers, syncedSelectedPageMembers, data, sheets.ToList(), parentMetaData, PerformWrite, startingCell, workbookName, ct);
                // Existing sheets come first and new sheets after, and RePositionSheets receives
                // them in that order.
                IEnumerable<(ISheet, int)> allSheets = connectionSheets.Concat(newConnectionSheets);

                data.State = RefreshProgressState.RepositionSheets;
                await groupSyncController.RePositionSheets(allSheets.ToList(), groupStartingIndex);
                // As in rename and reposition, cancellation is only honoured after the sheets have
                // moved.
                ct.ThrowIfCancellationRequested();

                data.State = RefreshProgressState.Completed;
                // Not awaited; the group update may still be running when true is returned.
                UpdateGroup?.Invoke(data.Connection.GroupId);
                _log.Info("BaseProgressViewModel.PerformGroupSync returned true");
                return true;
            }
            catch (OperationCanceledException ex)
            {
                // Same mapping as in PerformRefresh, followed by the LastRefreshed restore.
                PublishException(data, RefreshProgressState.Cancelled, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_Cancelled, UIStrings.ProgressMessage_Refresh));
            }
            catch (NamedRangeNotFoundException ex)
            {
                PublishException(data, RefreshProgressState.NamedRangeMissing, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_NamedRangeError, UIStrings.ProgressMessage_Refresh));
            }
            catch (WorkSheetLockedException ex)
            {
                PublishException(data, RefreshProgressState.WorkSheetLocked, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_WorksheetLockedError, UIStrings.ProgressMessage_Refresh));
            }
            catch (DuplicateMemberIDException ex)
            {
                PublishException(data, RefreshProgressState.DuplicateMemberID, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_DuplicateMemberIDError, UIStrings.ProgressMessage_Refresh));
            }
            catch (DuplicateAxisInViewException ex)
            {
                data.State = RefreshProgressState.ViewDuplicateAxisDimensions;
                _log.Error("RefreshProgressViewModel Start ec: " + ex.Message);
            }
            catch (NoDimensionMembersAvailableException ex)
            {
                PublishException(data, RefreshProgressState.UserDoesNotHaveAccess, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_PermissionDenied, UIStrings.ProgressMessage_Refresh));
            }
            catch (NoDimensionAvailableException ex)
            {
                PublishException(data, RefreshProgressState.FailedToRetrieveDimensionMemberCount, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_DimensionCountError, UIStrings.ProgressMessage_Refresh));
            }
            catch (NoDimensionMemberSelectedException ex)
            {
                PublishException(data, RefreshProgressState.ActivePageItemMemberNotFound, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_ActivePageMemberUnavailableError, UIStrings.ProgressMessage_Refresh));
            }
            catch (RowLimitExceededException ex)
            {
                PublishException(data, RefreshProgressState.RowLimitExceeded, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_RowLimitExceeded, UIStrings.ProgressMessage_Refresh));
            }
            catch (ColumnLimitExceededException ex)
            {
                PublishException(data, RefreshProgressState.ColumnLimitExceeded, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_ColumnLimitExceeded, UIStrings.ProgressMessage_Refresh));
            }
            catch (CellLimitExceededException ex)
            {
                PublishException(data, RefreshProgressState.CellLimitExceeded, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_CellLimitExceeded, UIStrings.ProgressMessage_Refresh));
            }
            catch (WebException ex) when (ex.Message.Contains(@"HttpStatusCode was NotFound"))
            {
                PublishException(data, RefreshProgressState.UserDoesNotHaveAccess, "RefreshProgressViewModel Start ec", ex.Message,
                    string.Format(UIStrings.ProgressMessage_PermissionDenied, UIStrings.ProgressMessage_Refresh));
            }
            catch (AggregateException ex)
            {
                data.State = RefreshProgressState.ExceptionErrorRefreshing;
                var errors = ex.InnerExceptions.ToList();
                errors.ForEach(e => _log.Error("RefreshProgressViewModel Start  Aggregate Exceptions: " + e.Message));
                if (errors.All(e => e.GetType() == typeof(DuplicateAxisInViewException)))
                {
                    data.State = RefreshProgressState.ViewDuplicateAxisDimensions;
                }
            }
            catch (Exception ex)
            {
                data.State = RefreshProgressState.ExceptionErrorRefreshing;
                _log.Error("RefreshProgressViewModel Start ec: " + ex.Message);
            }

            data.Connection.LastRefreshed = priorLastRefreshed;
            return false;
        }

        /// <summary>
        /// Looks up the connection's module with an unbound module repository. It runs the async
        /// read synchronously through ThreadResolver.AsyncToSync. If the read throws, the error is
        /// logged and swallowed, the module stays null, and the check returns true so the operation
        /// goes on.
        /// </summary>
        internal bool DimensionMemberCountsOK(DorriliaConnection connection, out RefreshProgressState state)
        {
            state = RefreshProgressState.Unknown;

            var moduleRepo = KernelFacade.FetchModuleRepository();

            Module module = null;
            ThreadResolver.AsyncToSync(async () =>
            {
                try
                {
                    // Reads every module of the workspace and model, then picks the one whose ID
                    // equals the connection's ModuleID. No match also leaves module null.
                    module = (await moduleRepo.Read(connection.WorkspaceID, connection.ModelID,
                        CancellationToken.None).ToList())?.FirstOrDefault(x => x.ID == connection.ModuleID);
                }
                catch (Exception e)
                {
                    _log.Error("DimensionMemberCountsOK Exception caught checking DimensionMemberLimit: " + e.Message);
                }
            });
            if (module == null)
            {
                return true;
            }

            // A module without a Dimensions list makes this null, which passes the check.
            var overrunDims = module.Dimensions?.Where(x => x.MemberCount > _dimMemberLimit);

            if (overrunDims == null)
            {
                return true;
            }

            // With a limit of 500 and dimensions of 120 and 800 members, the 800 one is over the
            // limit. The state becomes DimensionMembersLimitExceeded and the result false.
            if (overrunDims.Any())
            {
                state = RefreshProgressState.DimensionMembersLimitExceeded;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes user grid additions and deletions.
        /// </summary>
        /// <param name="data">ConnectionData of connection</param>
        /// <param name="startingCell">ImmutableVector of connection</param>
        /// <param name="ct">CancellationToken</param>
        /// <returns>A boolean value if a write was performed</returns>
        public async Task<bool> PerformWrite(IConnectionData data,
            ImmutableVector startingCell,
            CancellationToken ct)
        {
            // Returns false only for null data or an unconfigured instance. Once past here, it
            // returns true or rethrows, so callers such as the group sync see write failures as
            // exceptions.
            if (data == null || KernelFacade == null)
            {
                return false;
            }

            // Unlike the other Perform methods, every repository comes from the facade properties,
            // so this can run as a callback with only data, cell and token.
            var rangeRepo = KernelFacade.NamedRangeRepository;
            var cellRepo = KernelFacade.CellRepository;
            var sheetRepo = KernelFacade.SheetRepository;
            var cellFactory = KernelFacade.CellFactory;
            var connectedWorksheetRepository = KernelFacade.ConnectedWorksheetRepository;
            IQSRRepository<CellData> cellDataRepo;

            // Same query-versus-view choice as in PerformRefresh, with the same as-cast for
            // non-query connections.
            if (data.Connection is QueryConnection queryDataConnection)
            {
                cellDataRepo = KernelFacade.FetchCellDataRepository().BindTo(queryDataConnection);
            }
            else
            {
                cellDataRepo = KernelFacade.FetchViewRepository().BindTo(data.Connection as ViewConnection);
            }

            // Fixed at 29 steps, because a write never runs the sheet and server sync.
            data.Maximum = 29;
            // Checked before LastRefreshed is saved, so a cancellation here propagates without
            // touching the connection.
            ct.ThrowIfCancellationRequested();
            var priorLastRefreshed = data.Connection.LastRefreshed;

            try
            {
                data.State = RefreshProgressState.ValidatingConnection;
                // The workbook name is not kept. Any exception from this call is handled by the
                // catches below, which restore LastRefreshed.
                _ = _excelConnection.GetNameOfActiveWorkbook();
                // Stamped before the write, so the written data and the saved connection carry the
                // new time. It is reset to the prior value on any failure.
                data.Connection.LastRefreshed = DateTime.Now;

                var res = await ConnectionHelper.Write(data.Sheet,
                    data.Connection,
                    _excelConnection,
                    startingCell,
                    rangeRepo,
                    sheetRepo,
                    cellRepo,
                    cellDataRepo,
                    cellFactory,
                    _settings,
                    connectedWorksheetRepository,
                    ct, data);

                // A false result is turned into an exception, so it goes through the same
                // restore-and-rethrow path as any other failure.
                if (!res)
                {
                    _log.Error("BaseProgressViewModel.PerformWrite Exception: Failed To Write");
                    throw new Exception("Failed to write.");
                }

                ct.ThrowIfCancellationRequested();

                // Messages added during the write decide between CompleteWithWarnings and
                // Completed, as in refresh.
                if (data.Messages != null && data.Messages.Any())
                {
                    data.State = RefreshProgressState.CompleteWithWarnings;
                }
                else
                {
                    data.State = RefreshProgressState.Completed;
                }

                // Saved only after a successful write, and under the sheet ID through the field
                // repository, not the facade's ConnectedWorksheetRepository.
                data.Connection.SetPersistentData();
                data.Connection.NeedsRefresh = false;
                _log.Info("BaseProgressViewModel.PerformWrite Updating Connection");
                ConnectedWorksheetRepository.SaveWorksheetConnectionData(data.Sheet.ID, data.Connection);
                _log.Info("BaseProgressViewModel.PerformWrite saved");
            }
            catch (XlCallException ex)
            {
                // Excel call failures are logged with their stack trace. Both catches restore
                // LastRefreshed and rethrow the original exception, including cancellations raised
                // after the write.
                data.Connection.LastRefreshed = priorLastRefreshed;
                _log.Error("BaseProgressViewModel.PerformWrite XlCallException: " + ex.Message + " Stack: " + ex.StackTrace);
                throw;
            }
            catch (Exception ex)
            {
                data.Connection.LastRefreshed = priorLastRefreshed;
                _log.Error("BaseProgressViewModel.PerformWrite Exception: " + ex.Message);
                throw;
            }
            _log.Info("BaseProgressViewModel.PerformWrite returned true");
            return true;
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected void CallWriteComplete(RefreshProgressState refreshProgressState)
        {
            Complete?.Invoke(this, refreshProgressState);
        }

        /// <summary>
        /// Turns the change list into a state and user messages on the connection data. Grid
        /// renames, applied member lists and, for views, unsupported layouts set DataIsNotWritable
        /// and stop. Otherwise the page, member, insertion and deletion messages are added in a
        /// fixed order. A null list throws from Any.
        /// </summary>
        protected virtual void BuildUserFeedbackReport(IConnectionData conData, List<ConnectionChange> changes)
        {
            // These user actions block writing whatever the connection type, so no further
            // messages are built.
            if (changes.Any(x => x.Change == ConnectionChangeType.SheetRenamedByUser || x.Change == ConnectionChangeType.GridMemberListAppliedByUser))
            {
                conData.State = RefreshProgressState.DataIsNotWritable;
                return;
            }

            // These layout changes block writing only for view connections; query connections skip
            // this check.
            if (conData.Connection is ViewConnection viewConnection)
            {
                if (changes.Any(x => x.Change == ConnectionChangeType.UserAppliedMultipleRowDimensionsInView ||
                                     x.Change == ConnectionChangeType.UserAppliedMultipleColumnDimensionsInView ||
                                     x.Change == ConnectionChangeType.UserAppliedCriteriaGreaterThan1ToDimensionInView ||
                                     x.Change == ConnectionChangeType.UserAppliedNonListItemToColumn ||
                                     x.Change == ConnectionChangeType.UserAppliedNonListItemToRow ||
                                     x.Change == ConnectionChangeType.UserAppliedNonListItemToPage))
                {
                    conData.State = RefreshProgressState.DataIsNotWritable;
                    return;
                }
            }

            // Each report method returns false with no message when its change type is absent, so
            // only relevant messages are added.
            if (ReportNewPageDimensions(conData, changes, out var msg))
            {
                conData.AddMessage(msg);
            }

            if (ReportUnavailablePageDimensions(conData, changes, out msg))
            {
                conData.AddMessage(msg);
            }

            // An unavailable selected page member sets ActivePageItemMemberNotFound and skips
            // every later message.
            if (ReportSelectedPageMemberUnavailable(conData, changes, out msg))
            {
                conData.AddMessage(msg);
                conData.State = RefreshProgressState.ActivePageItemMemberNotFound;
                return; //This guy stops the rest of the messaging - because others don't matter.
            }

            if (ReportSelectedPageMemberChanged(conData, changes, out msg))
            {
                conData.AddMessage(msg);
            }

            // The list variable is reused by the next three calls, each of which replaces it.
            if (ReportNewRowMembers(conData, changes, out var msges))
            {
                msges.ForEach(x => conData.AddMessage(x));
            }

            if (ReportNewColumnMembers(conData, changes, out msges))
            {
                msges.ForEach(x => conData.AddMessage(x));
            }

            if (ReportUnavailableRowMembers(conData, changes, out msges))
            {
                msges.ForEach(x => conData.AddMessage(x));
            }

            if (ReportUnavailableColumnMembers(conData, changes, out msges))
            {
                msges.ForEach(x => conData.AddMessage(x));
            }

            if (ReportRowInsertions(conData, changes, out msg))
            {
                conData.AddMessage(msg);
            }

            if (ReportColumnInsertions(conData, changes, out msg))
            {
                conData.AddMessage(msg);
            }

            if (ReportRowDeletions(conData, changes, out msg))
            {
                conData.AddMessage(msg);
            }

            if (ReportColumnDeletions(conData, changes, out msg))
            {
                conData.AddMessage(msg);
            }
        }

        /// <summary>
        /// Applies only to view connections, so query connections never get this message. One row
        /// insert gives the singular text; two or more give the plural text, which names no count.
        /// </summary>
        private bool ReportRowInsertions(IConnectionData conData, List<ConnectionChange> changes, out string message)
        {
            message = string.Empty;
            if (conData?.Connection is ViewConnection)
            {
                IEnumerable<ConnectionChange> msgs =
                    changes.Where(x => x.Change == ConnectionChangeType.UserAppliedRowInsert);

                if (!msgs.Any())
                {
                    return false;
                }

                if (msgs.Count() == 1)
                {
                    message = UIStrings.RefreshMessage_RowsHaveBeenInsertedIntoView_Singular;
                    return true;
                }

                message = UIStrings.RefreshMessage_RowsHaveBeenInsertedIntoView_Plural;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Counterpart of ReportRowInsertions for column inserts, with the same view-only rule and
        /// singular or plural choice.
        /// </summary>
        private bool ReportColumnInsertions(IConnectionData conData, List<ConnectionChange> changes, out string message)
        {
            message = string.Empty;
            if (conData?.Connection is ViewConnection)
            {
                IEnumerable<ConnectionChange> msgs =
                    changes.Where(x => x.Change == ConnectionChangeType.UserAppliedColumnInsert);

                if (!msgs.Any())
                {
                    return false;
                }

                if (msgs.Count() == 1)
                {
                    message = UIStrings.RefreshMessage_ColumnsHaveBeenInsertedIntoView_Singular;
                    return true;
                }

                message = UIStrings.RefreshMessage_ColumnsHaveBeenInsertedIntoView_Plural;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Counterpart of ReportRowInsertions for row deletions, with the same view-only rule and
        /// singular or plural choice.
        /// </summary>
        private bool ReportRowDeletions(IConnectionData conData, List<ConnectionChange> changes, out string message)
        {
            message = string.Empty;
            if (conData?.Connection is ViewConnection)
            {
                IEnumerable<ConnectionChange> msgs =
                    changes.Where(x => x.Change == ConnectionChangeType.UserAppliedRowDelete);

                if (!msgs.Any())
                {
                    return false;
                }

                if (msgs.Count() == 1)
                {
                    message = UIStrings.RefreshMessage_RowsHaveBeenDeletedFromView_Singular;
                    return true;
                }

                message = UIStrings.RefreshMessage_RowsHaveBeenDeletedFromView_Plural;
                return true;
            }

            return false;
        }
        /// <summary>
        /// Counterpart of ReportRowInsertions for column deletions, with the same view-only rule
        /// and singular or plural choice.
        /// </summary>
        private bool ReportColumnDeletions(IConnectionData conData, List<ConnectionChange> changes, out string message)
        {
            message = string.Empty;
            if (conData?.Connection is ViewConnection)
            {
                IEnumerable<ConnectionChange> msgs =
                    changes.Where(x => x.Change == ConnectionChangeType.UserAppliedColumnDelete);

                if (!msgs.Any())
                {
                    return false;
                }

                if (msgs.Count() == 1)
                {
                    message = UIStrings.RefreshMessage_ColumnsHaveBeenDeletedFromView_Singular;
                    return true;
                }

                message = UIStrings.RefreshMessage_ColumnsHaveBeenDeletedFromView_Plural;
                return true;
            }

            return false;
        }


        /// <summary>
        /// Not limited to views. It picks DimensionMemberNotFound changes whose PivotableID belongs
        /// to a column dimension and builds one message per dimension. The name comes from the
        /// group's first change, and the plural text also gets the count. Three missing members of
        /// one dimension and one of another give a plural message with 3 and a singular one.
        /// </summary>
        private bool ReportUnavailableColumnMembers(IConnectionData conData, List<ConnectionChange> changes,
            out List<string> messages)
        {
            messages = new List<string>();
            var msgs = changes.Where(x => x.Change == ConnectionChangeType.DimensionMemberNotFound &&
                                          conData.Connection.ColumnDimensions.Keys.Select(d => d.ID)
                                              .Contains(x.PivotableID));

            if (!msgs.Any())
            {
                return false;
            }

            foreach (var grp in msgs.GroupBy(x => x.PivotableID))
            {
                if (grp.Count() == 1)
                {
                    messages.Add(string.Format(UIStrings.RefreshMessage_ColumnDimensionMembersRemoved_Singular,
                        grp.First().PivotableName));
                }
                else
                {
                    messages.Add(string.Format(UIStrings.RefreshMessage_ColumnDimensionMembersRemoved_Plural,
                        grp.First().PivotableName, grp.Count()));
                }
            }
            return true;
        }

        /// <summary>
        /// Row-dimension counterpart of ReportUnavailableColumnMembers, with the same grouping and
        /// singular or plural choice.
        /// </summary>
        private bool ReportUnavailableRowMembers(IConnectionData conData, List<ConnectionChange> changes,
            out List<string> messages)
        {
            messages = new List<string>();
            var msgs = changes.Where(x => x.Change == ConnectionChangeType.DimensionMemberNotFound &&
                                          conData.Connection.RowDimensions.Keys.Select(d => d.ID)
                                              .Contains(x.PivotableID));

            if (!msgs.Any())
            {
                return false;
            }

            foreach (var grp in msgs.GroupBy(x => x.PivotableID))
            {
                if (grp.Count() == 1)
                {
                    messages.Add(string.Format(UIStrings.RefreshMessage_RowDimensionMembersRemoved_Singular,
                        grp.First().PivotableName));
                }
                else
                {
                    messages.Add(string.Format(UIStrings.RefreshMessage_RowDimensionMembersRemoved_Plural,
                        grp.First().PivotableName, grp.Count()));
                }
            }
            return true;
        }

        /// <summary>
        /// Like ReportUnavailableColumnMembers, but for DimensionMemberAdded changes on column
        /// dimensions.
        /// </summary>
        private bool ReportNewColumnMembers(IConnectionData conData, List<ConnectionChange> changes, out List<string> messages)
        {
            messages = new List<string>();
            var msgs = changes.Where(x => x.Change == ConnectionChangeType.DimensionMemberAdded &&
                                          conData.Connection.ColumnDimensions.Keys.Select(d => d.ID)
                                              .Contains(x.PivotableID));

            if (!msgs.Any())
            {
                return false;
            }

            foreach (var grp in msgs.GroupBy(x => x.PivotableID))
            {
                if (grp.Count() == 1)
                {
                    messages.Add(string.Format(UIStrings.RefreshMessage_ColumnDimensionMembersAdded_Singular,
                        grp.First().PivotableName));
                }
                else
                {
                    messages.Add(string.Format(UIStrings.RefreshMessage_ColumnDimensionMembersAdded_Plural,
                        grp.First().PivotableName, grp.Count()));
                }
            }

            return true;
        }

        /// <summary>
        /// Like ReportNewColumnMembers, but matched against the row dimensions.
        /// </summary>
        private bool ReportNewRowMembers(IConnectionData conData, List<ConnectionChange> changes, out List<string> messages)
        {
            messages = new List<string>();

            var msgs = changes.Where(x => x.Change == ConnectionChangeType.DimensionMemberAdded &&
                                          conData.Connection.RowDimensions.Keys.Select(d => d.ID)
                                              .Contains(x.PivotableID));
            if (!msgs.Any())
            {
                return false;
            }

            foreach (var grp in msgs.GroupBy(x => x.PivotableID))
            {
                if (grp.Count() == 1)
                {
                    messages.Add(string.Format(UIStrings.RefreshMessage_RowDimensionMembersAdded_Singular,
                        grp.First().PivotableName));
                }
                else
                {
                    messages.Add(string.Format(UIStrings.RefreshMessage_RowDimensionMembersAdded_Plural,
                        grp.First().PivotableName, grp.Count()));
                }
            }

            return true;
        }

        /// <summary>
        /// Builds one message for all added page dimensions. For a single change the plural list is
        /// not built. Names A, B and C give ", 'A', 'B', 'C'", which MakeHumanReadable trims,
        /// putting RefreshMessage_and in place of the last comma.
        /// </summary>
        private bool ReportNewPageDimensions(IConnectionData conData, List<ConnectionChange> changes, out string message)
        {
            message = string.Empty;
            var msgs = changes.Where(x => x.Change == ConnectionChangeType.PageDimensionAdded);

            if (!msgs.Any())
            {
                return false;
            }

            if (msgs.Count() == 1)
            {
                message = string.Format(UIStrings.RefreshMessage_ListAddedToPageDimension_Singular, msgs.First().PivotableName);
                return true;
            }

            string pageString = string.Empty;

            foreach (var msg in msgs)
            {
                pageString = string.Format("{0}, '{1}'", pageString, msg.PivotableName);
            }

            message = string.Format(UIStrings.RefreshMessage_ListAddedToPageDimension_Plural, MakeHumanReadable(pageString));
            return true;
        }

        /// <summary>
        /// Same pattern as ReportNewPageDimensions for page dimensions that are no longer found.
        /// </summary>
        private bool ReportUnavailablePageDimensions(IConnectionData conData, List<ConnectionChange> changes,
            out string message)
        {
            message = string.Empty;
            var msgs = changes.Where(x => x.Change == ConnectionChangeType.PageDimensionNotFound);
            if (!msgs.Any())
            {
                return false;
            }

            if (msgs.Count() == 1)
            {
                message = string.Format(UIStrings.RefreshMessage_ListRemovedFromPageDimension_Singular, msgs.First().PivotableName);
                return true;
            }

            string pageString = string.Empty;
            foreach (var msg in msgs)
            {
                pageString = string.Format("{0}, '{1}'", pageString, msg.PivotableName);
            }


            message = string.Format(UIStrings.RefreshMessage_ListRemovedFromPageDimension_Plural, MakeHumanReadable(pageString));
            return true;
        }

        /// <summary>
        /// Same pattern for selected page members removed from the system. BuildUserFeedbackReport
        /// stops adding messages after this one.
        /// </summary>
        private bool ReportSelectedPageMemberUnavailable(IConnectionData conData, List<ConnectionChange> changes,
            out string message)
        {
            message = string.Empty;
            var msgs = changes.Where(x => x.Change == ConnectionChangeType.SelectedPageMemberRemovedFromSystem);

            if (!msgs.Any())
            {
                return false;
            }

            if (msgs.Count() == 1)
            {
                message = string.Format(UIStrings.RefreshMessage_SelectedPageMemberRemoved_Singular, msgs.First().PivotableName);
                return true;
            }

            string pageString = string.Empty;

            foreach (var msg in msgs)
            {
                pageString = string.Format("{0}, '{1}'", pageString, msg.PivotableName);
            }


            message = string.Format(UIStrings.RefreshMessage_SelectedPageMemberRemoved_Plural, MakeHumanReadable(pageString));
            return true;
        }

        /// <summary>
        /// Same pattern for selected page members that changed.
        /// </summary>
        private bool ReportSelectedPageMemberChanged(IConnectionData conData, List<ConnectionChange> changes, out string message)
        {
            message = string.Empty;
            var msgs = changes.Where(x => x.Change == ConnectionChangeType.SelectedPageMemberChanged);
            if (!msgs.Any())
            {
                return false;
            }

            if (msgs.Count() == 1)
            {
                message = string.Format(UIStrings.RefreshMessage_SelectedPageMemberUpdated_Singular, msgs.First().PivotableName);
                return true;
            }


            string pageString = string.Empty;

            foreach (var msg in msgs)
            {
                pageString = string.Format("{0}, '{1}'", pageString, msg.PivotableName);
            }

            message = string.Format(UIStrings.RefreshMessage_SelectedPageMemberUpdated_Plural, MakeHumanReadable(pageString));
            return true;
        }

        /// <summary>
        /// Strips the leading spaces and commas left by the list builders. It then swaps the last
        /// comma for RefreshMessage_and. For "'A', 'B'" the comma after 'A' is replaced. A string
        /// without commas is returned trimmed only. A comma inside the last name would be the one
        /// replaced.
        /// </summary>
        private string MakeHumanReadable(string str)
        {
            str = str.TrimStart(new char[] { ' ', ',' });
            int idx = str.LastIndexOf(',');
            if (idx != -1)
            {
                str = str.Remove(idx, 1).Insert(idx, UIStrings.RefreshMessage_and);
            }

            return str;
        }

        /// <summary>
        /// Reports cancellation through state instead of throwing; a true result means the state is
        /// now Cancelled.
        /// </summary>
        private bool CheckForAndProcessCancellationRequest(IConnectionData refreshData, CancellationToken ct)
        {
            if (ct.IsCancellationRequested)
            {
                refreshData.State = RefreshProgressState.Cancelled;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reference-counted across all instances. The first open scope publishes
        /// KeepAuthenticatedMessage(true), and disposing the last one publishes false. With two
        /// overlapping scopes, only the first open and the last dispose publish. Each is published
        /// on the queue of the instance that crosses the boundary.
        /// </summary>
        public virtual IDisposable WithKeepAuthenticated()
        {
            var count = Interlocked.Increment(ref _withKeepAuthenticatedEntriesCount);
            if (count == 1)
            {
                _messageQueue.Publish(new KeepAuthenticatedMessage(true));
            }

            // Rx's Disposable.Create runs the action on the first Dispose only, so disposing a
            // scope twice does not lower the count twice.
            return Disposable.Create(() =>
            {
                count = Interlocked.Decrement(ref _withKeepAuthenticatedEntriesCount);
                if (count == 0)
                {
                    _messageQueue.Publish(new KeepAuthenticatedMessage(false));
                }
            });
        }

        /// <summary>
        /// Sets the state and logs it in every case. The failure is published with its display text
        /// only when the connection is writable; read-only connections show it through state alone.
        /// </summary>
        public void PublishException(IConnectionData data, RefreshProgressState state, string logInfo, string exLogMessage, string exDisplayMessage)
        {
            data.State = state;
            _log.Error($"{logInfo}: {exLogMessage}");

            if (data.Connection.IsWritable)
            {
                _messageQueue.Publish(new ActiveWorksheetOnRefreshedMessage(data.Connection.Guid, data.Connection, null,
                    exDisplayMessage, false));
            }
        }

        public ICommand CancelCommand { get; set; }
        /// <summary>
        /// Read only by PerformRefresh, to decide whether a completed refresh is announced on the
        /// message queue.
        /// </summary>
        public bool FromUi { get; set; } = false;

        /// <summary>
        /// Cancels through _cts only; operations stop at their next ThrowIfCancellationRequested on
        /// a token from that source.
        /// </summary>
        public void Cancel()
        {
            _cts?.Cancel();
        }

        private bool CanExecute_Cancel(object obj)
        {
            return InProgress;
        }

        /// <summary>
        /// Assigning the current value does nothing. A real change raises PropertyChanged and asks
        /// WPF to re-query commands, so CancelCommand's enabled state follows this flag.
        /// </summary>
        public bool InProgress
        {
            get => _inProgress;
            set
            {
                if (_inProgress == value) { return; }
                _inProgress = value;
                RaisePropertyChangedEvent(nameof(InProgress));
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// A virtual no-op here; the async method without await returns an already completed task.
        /// </summary>
        public virtual async Task Start()
        {
            //do nothing for baseprogressviewmodel
        }
    }
}
