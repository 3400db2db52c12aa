/*
 * Refreshes a set of connected sheets one after another in one progress dialog. The constructor
 * adds a ConnectionData for each sheet the tracker has a connection for, and it can seed known
 * changes for one connection. SyncBeforeStart can add a connection and either accept its changes
 * or work them out. Start reads _changesByConnection, so SyncBeforeStart must finish first for its
 * changes to be used. Start refreshes every listed connection under one set of Excel scopes, keeps
 * the last unsuccessful state, and raises RefreshComplete on the thread that built the view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    /// <summary>
    /// Refreshes every connected sheet of the given sheets, one after the other, in one dialog.
    /// </summary>
    public class RefreshWorkbookViewModel : BaseProgressViewModel
    {
        private readonly IWorkspaceAccessProvider _workspaceAccessProvider;
        private readonly RemoveAutoFilterOnRefreshFeatureToggle _removeAutoFilterOnRefresh;
        private readonly bool _ignoreMajorChangesWarning;
        /// <summary>
        /// Changes keyed by connection Guid. A connection with no entry is refreshed with null
        /// changes, because TryGetValue then yields null.
        /// </summary>
        private readonly Dictionary<Guid, List<ConnectionChange>> _changesByConnection = new Dictionary<Guid, List<ConnectionChange>>();
        // The view handles RefreshComplete on its own thread, the one this view model is made on; Start runs on the pool.
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        public event RefreshCompleteEventHandler RefreshComplete;

        public ObservableCollection<IConnectionData> Connections { get; } = new ObservableCollection<IConnectionData>();

        public RefreshWorkbookViewModel(IKernelFacade kernelFacade, IExcelConnection excelConnection, IEnumerable<ISheet> sheets,
            IConnectionSheetTracker connectionTracker, IWorkbookSettings settings, IReactiveMessageQueue messageQueue,
            Func<IConnectionData, INamedRangeRepository, CancellationTokenSource, Task<bool>> validateConnectionDataLimit, int dimMemberLimit,
            IConnectedWorkbooksRepository connectedWorkbooksRepository, IConnectedWorksheetRepository connectedWorksheetRepository,
            IWorkspaceAccessProvider workspaceAccessProvider, (DorriliaConnection connection, List<ConnectionChange> changes)? knownChanges,
            bool ignoreMajorChangesWarning, RemoveAutoFilterOnRefreshFeatureToggle removeAutoFilterOnRefresh)
            : base(kernelFacade, connectedWorkbooksRepository, connectedWorksheetRepository, excelConnection, settings, messageQueue,
                validateConnectionDataLimit, dimMemberLimit)
        {
            _workspaceAccessProvider = workspaceAccessProvider;
            _removeAutoFilterOnRefresh = removeAutoFilterOnRefresh;
            _ignoreMajorChangesWarning = ignoreMajorChangesWarning;
            // A null sheet list gives no connections, and sheets with no tracked connection are
            // skipped without a message.
            foreach (var sheet in sheets ?? Enumerable.Empty<ISheet>())
            {
                if (connectionTracker.TryGetConnection(sheet.ID, out var connection))
                {
                    Connections.Add(new ConnectionData(sheet, connection, ProgressType.Refresh, connectionTracker));
                }
            }

            // Seeds an entry only when both the connection and its change list are present. A
            // later SyncBeforeStart for the same Guid overwrites or removes this entry.
            if (knownChanges?.connection != null && knownChanges.Value.changes != null)
            {
                _changesByConnection[knownChanges.Value.connection.Guid] = knownChanges.Value.changes;
            }
        }

        /// <summary>
        /// Works out the changes of the given connection before the dialog opens; with major changes (and the warning
        /// not ignored) the connection keeps its own check at refresh time and the dialog shows the warning.
        /// </summary>
        public async Task SyncBeforeStart(IConnectionSheetTracker connectionTracker, DorriliaConnection connection, ISheet sheet, List<ConnectionChange> changes)
        {
            // Reuses the entry the constructor made when the Guid is already listed, so the same
            // sheet is not refreshed twice.
            var data = Connections.FirstOrDefault(c => c.Connection.Guid == connection.Guid);
            if (data == null)
            {
                data = new ConnectionData(sheet, connection, ProgressType.Refresh, connectionTracker);
                Connections.Add(data);
            }

            // Start replaces this source with a new one, so a cancel during the sync does not
            // carry into the refresh.
            _cts = new CancellationTokenSource();
            // Changes that are passed in are used unchanged; only a null list makes
            // SyncWithSheetAndDorrilia work them out.
            changes = changes ?? await SyncWithSheetAndDorrilia(data, KernelFacade.NamedRangeRepository, KernelFacade.CellRepository,
                KernelFacade.CellFactory, _cts.Token, _cts);
            // When there are major changes, the warning is added to the connection's row and any
            // seeded entry is dropped. Start then passes null changes for this connection.
            if (!_ignoreMajorChangesWarning && connection.CheckMajorChanges(changes))
            {
                data.AddMessage(UIStrings.RefreshWorkbookDlg_MajorChangeMesssage);
                _changesByConnection.Remove(connection.Guid);
                return;
            }
            _changesByConnection[connection.Guid] = changes;
        }

        public override async Task Start()
        {
            _cts = new CancellationTokenSource();
            InProgress = true;
            var state = RefreshProgressState.CompletedSuccessfully;
            try
            {
                using (await _excelConnection.WithActiveWorkbook())
                using (await _excelConnection.WithoutCalculations())
                using (await _excelConnection.WithoutScreenUpdates())
                using (WithKeepAuthenticated())
                {
                    // Loops over a snapshot, so changes to Connections during the awaits cannot
                    // break the enumeration.
                    foreach (var data in Connections.ToList())
                    {
                        _changesByConnection.TryGetValue(data.Connection.Guid, out var changes);
                        await PerformRefresh(data, KernelFacade.NamedRangeRepository, KernelFacade.CellRepository, KernelFacade.SheetRepository,
                            KernelFacade.CellFactory, ConnectedWorksheetRepository, _cts.Token, _cts, _workspaceAccessProvider, changes,
                            _removeAutoFilterOnRefresh);
                        // Example: if three connections end Success, Cancelled, Success, the
                        // overall state is Cancelled. If two connections fail with different
                        // states, the later one wins.
                        if (data.State != RefreshProgressState.CompletedSuccessfully) state = data.State;
                    }
                }
            }
            catch (OperationCanceledException e)
            {
                state = RefreshProgressState.Cancelled;
                _log.Error("RefreshWorkbookViewModel.Start Operation Cancelled: " + e.Message);
            }
            catch (Exception ex)
            {
                // Unlike the single-sheet refresh, every exception is caught here, so Start does
                // not throw and RefreshComplete is still raised.
                state = RefreshProgressState.UnexpectedError;
                _log.Error("RefreshWorkbookViewModel.Start Exception: " + ex.Message);
            }
            finally
            {
                CallWriteComplete(state);
                InProgress = false;
                // Queued rather than invoked directly, so handlers run later on the constructing
                // thread's dispatcher. By then InProgress is already false.
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => RefreshComplete?.Invoke(this)));
            }
        }
    }
}
