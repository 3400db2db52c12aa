/*
 * Writes a new connection's data into a sheet at a given starting cell and reports the outcome as
 * a progress state. The constructor rejects a null connection or sheet, then builds the
 * ConnectionData that Start later hands to the inherited PerformWrite together with StartingCell
 * and a fresh cancellation token. Start runs the write inside nested Excel scopes, turns each kind
 * of exception into a state on ConnectionData, and always reports that state through
 * CallWriteComplete before clearing InProgress.
 */
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Sheet;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    public class CreateProgressViewModel : BaseProgressViewModel
    {
        private ConnectionData _conData;
        public ConnectionData ConnectionData
        {
            get => _conData;
            set
            {
                // The == check skips the assignment and the change event when the same value is
                // set again, so bound views are notified only on a real change.
                if (_conData == value)
                {
                    return;
                }

                _conData = value;
                RaisePropertyChangedEvent(nameof(ConnectionData));
            }
        }

        /// <summary>
        /// Starts as ImmutableVector.Zero and is replaced once by the constructor, since the setter
        /// is private.
        /// </summary>
        public ImmutableVector StartingCell { get; private set; } = ImmutableVector.Zero;

        public CreateProgressViewModel(ISheet sheet,
            DorriliaConnection connection,
            ImmutableVector startingCell,
            ProgressType progressType,
            IWorkbookSettings settings,
            Func<GUI.Interfaces.IConnectionData, Spreadsheet.Repository.INamedRangeRepository, CancellationTokenSource, Task<bool>> validateConnectionDataLimit,
            int maxDimensionItemCount,
            GUI.Interfaces.IKernelFacade kernelFacade,
            IExcelConnection excelConnection,
            IReactiveMessageQueue messageQueue,
            IConnectedWorkbooksRepository connectedWorkbooksRepository,
            IConnectedWorksheetRepository connectedWorksheetRepository)
            : base(kernelFacade, connectedWorkbooksRepository, connectedWorksheetRepository, excelConnection, settings,
                messageQueue, validateConnectionDataLimit, maxDimensionItemCount)
        {
            // The base constructor has already run by now. The connection is checked before the
            // sheet, so when both are null the logged error and the exception name the connection.
            if (connection == null)
            {
                _log.Error("CreateProgressViewModel CreateProgressViewModel NullException: connection");
                throw new ArgumentNullException(nameof(connection));
            }

            if (sheet == null)
            {
                _log.Error("CreateProgressViewModel CreateProgressViewModel NullException: sheet");
                throw new ArgumentNullException(nameof(sheet));
            }

            StartingCell = startingCell;

            // The explicit cast throws InvalidCastException if the kernel facade's tracker does
            // not implement IConnectionSheetTracker.
            ConnectionData =
                new ConnectionData(sheet, connection, progressType, (GUI.Interfaces.IConnectionSheetTracker)KernelFacade.ConnectionGroupTracker, null);
        }

        public async override Task Start()
        {
            // A new token source is made on each call, so an earlier cancellation does not carry
            // over into this run.
            _cts = new CancellationTokenSource();
            InProgress = true;

            try
            {
                await Task.Delay(250);
                // The scopes are disposed in reverse order, innermost first, whether PerformWrite
                // returns or throws.
                using (await _excelConnection.WithActiveWorkbook())
                {
                    using (await _excelConnection.WithoutCalculations())
                    {
                        using (await _excelConnection.WithoutScreenUpdates())
                        {
                            using (WithKeepAuthenticated())
                            {
                                await PerformWrite(ConnectionData, StartingCell, _cts.Token);
                            }
                        }
                    }
                }

                // The one-second pause happens only on success; every other state goes straight to
                // the finally block.
                if (ConnectionData.State == Business.RefreshProgressState.Complete)
                {
                    await Task.Delay(1000);
                }
            }
            catch (OperationCanceledException e)
            {
                // TaskCanceledException derives from OperationCanceledException, so a cancelled
                // delay or token also ends up here as Cancelled.
                ConnectionData.State = Business.RefreshProgressState.Cancelled;
                _log.Error("CreateProgressViewModel.Start Operation Cancelled: " + e.Message);
            }
            catch (Business.Exceptions.NamedRangeNotFoundException ex)
            {
                ConnectionData.State = Business.RefreshProgressState.WriteError;
                _log.Error("CreateProgressViewModel.Start NAmed Range not found: " + ex.Message);
            }
            catch (Exception ex)
            {
                ConnectionData.State = Business.RefreshProgressState.GeneralError;
                _log.Error("CreateProgressViewModel.Start Exception: " + ex.Message);
            }
            finally
            {
                // This runs on every path and passes whatever state PerformWrite or a catch block
                // left, including one set before an exception escaped.
                CallWriteComplete(ConnectionData.State);
                InProgress = false;
            }
        }
    }
}
