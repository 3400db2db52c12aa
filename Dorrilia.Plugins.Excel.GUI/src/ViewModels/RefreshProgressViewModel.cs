/*
 * Runs one refresh of a single connected sheet inside a progress dialog. The constructor wraps the
 * sheet and connection in a ConnectionData. Start then keeps the workbook active, with
 * calculations and screen updates off and authentication kept alive, while the base class's
 * PerformRefresh runs, and it reports the final state through CallWriteComplete however the run
 * ends. The pivot command only raises a flag, which the caller reads after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorrilia.Core.WPF.UI.Commands;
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
    /// Progress view model refreshing one connected sheet; the dialog can ask for a pivot and filter afterwards.
    /// </summary>
    public class RefreshProgressViewModel : BaseProgressViewModel
    {
        private readonly IWorkspaceAccessProvider _workspaceAccessProvider;
        /// <summary>
        /// Changes already worked out for this connection; they are passed to PerformRefresh
        /// exactly as given.
        /// </summary>
        private readonly List<ConnectionChange> _changes;
        private readonly RemoveAutoFilterOnRefreshFeatureToggle _removeAutoFilterOnRefresh;

        public RefreshProgressViewModel(ISheet sheet, DorriliaConnection connection, ProgressType progressType, IWorkbookSettings settings,
            IKernelFacade kernelFacade, IExcelConnection excelConnection, IReactiveMessageQueue messageQueue,
            Func<IConnectionData, INamedRangeRepository, CancellationTokenSource, Task<bool>> validateConnectionDataLimit, int dimMemberLimit,
            IConnectedWorkbooksRepository connectedWorkbooksRepository, IConnectedWorksheetRepository connectedWorksheetRepository,
            IWorkspaceAccessProvider workspaceAccessProvider, List<ConnectionChange> changes, RemoveAutoFilterOnRefreshFeatureToggle removeAutoFilterOnRefresh)
            : base(kernelFacade, connectedWorkbooksRepository, connectedWorksheetRepository, excelConnection, settings, messageQueue,
                validateConnectionDataLimit, dimMemberLimit)
        {
            _workspaceAccessProvider = workspaceAccessProvider;
            _changes = changes;
            _removeAutoFilterOnRefresh = removeAutoFilterOnRefresh;
            // A null connection throws before the cast is evaluated. The tracker from
            // KernelFacade.ConnectionGroupTracker must also implement IConnectionSheetTracker, or
            // the constructor throws InvalidCastException.
            ConnectionData = new ConnectionData(sheet, connection ?? throw new ArgumentNullException(nameof(connection)), progressType,
                (IConnectionSheetTracker)KernelFacade.ConnectionGroupTracker);
            // The command can always run, and running it only sets the flag; no pivot starts from
            // here.
            PerformPivotCommand = new RelayCommand(x => ShouldPerformPivotAndFilter = true, x => true);
        }

        public ConnectionData ConnectionData { get; }

        public ICommand PerformPivotCommand { get; }

        /// <summary>Set by the pivot command; the caller runs a pivot and filter after the dialog.</summary>
        public bool ShouldPerformPivotAndFilter { get; private set; }

        public override async Task Start()
        {
            // Each Start makes a new token source, so a cancel from an earlier run does not carry
            // over. PerformRefresh gets this source both as a token and as the source itself.
            _cts = new CancellationTokenSource();
            InProgress = true;
            try
            {
                await Task.Delay(250);
                // The scopes are disposed in reverse order: the authentication keep-alive ends
                // first and the active-workbook scope ends last, whether the refresh returns or
                // throws.
                using (await _excelConnection.WithActiveWorkbook())
                using (await _excelConnection.WithoutCalculations())
                using (await _excelConnection.WithoutScreenUpdates())
                using (WithKeepAuthenticated())
                {
                    await PerformRefresh(ConnectionData, KernelFacade.NamedRangeRepository, KernelFacade.CellRepository, KernelFacade.SheetRepository,
                        KernelFacade.CellFactory, ConnectedWorksheetRepository, _cts.Token, _cts, _workspaceAccessProvider, _changes, _removeAutoFilterOnRefresh);
                }
            }
            catch (OperationCanceledException e)
            {
                // Only cancellation is caught here; any other exception still runs the finally
                // block and then reaches the caller of Start.
                ConnectionData.State = RefreshProgressState.Cancelled;
                _log.Error("RefreshProgressViewModel.Start Operation Cancelled: " + e.Message);
            }
            finally
            {
                // Reports whatever state ConnectionData holds at this point, whether the refresh
                // finished, was cancelled or threw.
                CallWriteComplete(ConnectionData.State);
                InProgress = false;
            }
        }
    }
}
