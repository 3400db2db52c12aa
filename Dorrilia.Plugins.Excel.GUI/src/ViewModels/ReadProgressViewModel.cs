using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Business.Connections;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Core.WPF.UI.Commands;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;
using Ninject;
using System.Collections.Generic;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    /// <summary>
    /// UI controls for component Read progress.
    /// </summary>
    public class ReadProgressViewModel : BaseProgressViewModel
    {
        /// <summary>
        /// Same shape as the writeback progress screen, but the run compares instead of writing.
        /// </summary>
        private ConnectionData _conData;
        /// <summary>
        /// The list of changes made for this connection when writeback was made. Used to track changes made between watermarks when re-applying.
        /// </summary>
        private List<ConnectionChange> _changes;

        /// <summary>
        /// Constructor
        /// </summary>
        public ReadProgressViewModel(ISheet sheet, DorriliaConnection connection, ProgressType progressType,
            IWriteSettings settings, ICDAKernel quatavioKernel, IKernel excelKernel, IExcelConnection excelConnection,
            int dimMemberLimit, List<ConnectionChange> changes = null) : base(quatavioKernel, excelKernel, excelConnection, settings, dimMemberLimit)
        {
            // The log text says "conneciton"; a search for "connection" in the logs will miss this
            // entry.
            if (connection is null)
            {
                Log.Error($"{_logGenerator.LogHeader}::: ReadProgressViewModel ReadProgressViewModel : conneciton = null");
                throw new ArgumentNullException(nameof(connection));
            }

            if (sheet is null)
            {
                Log.Error($"{_logGenerator.LogHeader}::: ReadProgressViewModel ReadProgressViewModel : sheet = null");
                throw new ArgumentNullException(nameof(sheet));
            }

            // Optional, so it may be null; passed unchanged to PerformCompare.
            _changes = changes;
            // Set through the property so that a bound view is notified of the new progress data.
            ConnectionData = new ConnectionData(sheet, connection, progressType);
            
            PerformPivotCommand = new RelayCommand
            (
                x => { PerformPivot(); },
                CanExecute_PerformPivot
            );
        }

        /// <summary>
        /// The command that performs the pivot.
        /// </summary>
        public ICommand PerformPivotCommand { get; set; }

        /// <summary>
        /// In case of pivot and filter this should be true.
        /// </summary>
        public bool ShouldPerformPivotAndFilter { get; private set; }

        #region Data models

        /// <summary>
        /// Connection progress data.
        /// </summary>
        public ConnectionData ConnectionData
        {
            get => _conData;
            set
            {
                // Reference equality; setting the same instance again raises no event.
                if (_conData == value)
                    return;

                _conData = value;
                RaisePropertyChangedEvent();
            }
        }

        #endregion

        public override async Task Start()
        {
            // Replaced on every Start, so a cancellation requested against an earlier run has no
            // effect on this one.
            _cts = new System.Threading.CancellationTokenSource();
            // Set before the try, so the finally always clears it again, even if resolving a
            // repository throws.
            InProgress = true;
            
            try
            {
                INamedRangeRepository rangeRepo = _excelKernel.Get<INamedRangeRepository>();
                ICellRepository cellRepo = _excelKernel.Get<ICellRepository>();
                ISheetRepository sheetRepo = _excelKernel.Get<ISheetRepository>();
                ILardRepository lardRepo = _excelKernel.Get<ILardRepository>();
                CellFactory cellFactory = _excelKernel.Get<CellFactory>();

                // Small delay so the progress window can render before Excel is blocked.
                await Task.Delay(250);

                // Using api calls can return false on some computers, so we keep low level excel calls within this part of code
                using (await _excelConnection.WithActiveWorkbook())
                {
                    // Calculation and screen updates stay off for the whole compare, and are
                    // restored when the scopes are disposed in reverse order.
                    using (await _excelConnection.WithoutCalculations())
                    {
                        using (await _excelConnection.WithoutScreenUpdates())
                        {
                            await PerformCompare(ConnectionData, rangeRepo, cellRepo, sheetRepo, cellFactory, _cts.Token, lardRepo, _changes);
                        }
                    }
                }

                // Pause only on success so the completed state stays on screen briefly.
                if (ConnectionData.State == RefreshProgressState.Completed)
                {
                    await Task.Delay(1000);
                }
            }
            finally
            {
                // Reports the final state even after an exception, then clears InProgress.
                CallWriteComplete(ConnectionData.State);
                InProgress = false;
            }
        }

        /// <summary>
        /// Code to execute when user clicks on pivot button.
        /// </summary>
        public void PerformPivot()
        {
            // Records the request only; the caller checks this after the run completes.
            ShouldPerformPivotAndFilter = true;
        }

        /// <summary>
        /// Can execute pivot and write to Excel.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>True</returns>
        private bool CanExecute_PerformPivot(object obj)
        {
            // The pivot command is always enabled.
            return true;
        }

    }
}
