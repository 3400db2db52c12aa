using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Business.Connections;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Spreadsheet.Excel.Connection;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorrilia.Core.WPF.UI.Commands;
using Dorrilia.Integrations.Excel.Common.Models;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;
using Ninject;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    /// <summary>
    /// UI controls for component Writeback progress.
    /// </summary>
    public class WritebackProgressViewModel : BaseProgressViewModel
    {
        private ConnectionData _conData;
        /// <summary>
        /// Optional; passed unchanged to PerformWriteback, so it may be null when the caller
        /// supplies no mutations.
        /// </summary>
        private IEnumerable<CellValueChange> _mutations;
        /// <summary>
        /// The list of changes made for this connection when writeback was made. Used to track changes made between watermarks when re-applying.
        /// </summary>
        private List<ConnectionChange> _changes;

        /// <summary>
        /// Constructor
        /// </summary>
        public WritebackProgressViewModel(ISheet sheet, DorriliaConnection connection, ProgressType progressType,
            IWriteSettings settings, ICDAKernel quatavioKernel, IKernel excelKernel, IExcelConnection excelConnection,
            int dimMemberLimit, IEnumerable<CellValueChange> mutations = null,
            List<ConnectionChange> changes = null) : base(quatavioKernel, excelKernel, excelConnection, settings, dimMemberLimit)
        {
            // Both checks run before any field is set, so a failed construction leaves no partly
            // built state behind.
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

            // Mutations and changes are stored as given and read only when Start runs, not copied
            // here.
            _mutations = mutations;
            _changes = changes;
            // Assigned through the property, so the first assignment raises a property change for
            // any bound view.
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
                // Reference comparison; assigning the same instance again raises no notification.
                if (_conData == value)
                    return;

                _conData = value;
                RaisePropertyChangedEvent();
            }
        }

        #endregion

        public override async Task Start()
        {
            // A fresh token source per run, so a cancellation from an earlier run does not carry
            // into this one.
            _cts = new System.Threading.CancellationTokenSource();
            InProgress = true;

            try
            {
                INamedRangeRepository rangeRepo = _excelKernel.Get<INamedRangeRepository>();
                ICellRepository cellRepo = _excelKernel.Get<ICellRepository>();
                ISheetRepository sheetRepo = _excelKernel.Get<ISheetRepository>();
                ILardRepository lardRepo = _excelKernel.Get<ILardRepository>();
                CellFactory cellFactory = _excelKernel.Get<CellFactory>();

                // Short pause before touching the workbook, letting the progress view show
                // InProgress first.
                await Task.Delay(250);

                // Using api calls can return false on some computers, so we keep low level excel calls within this part of code
                using (await _excelConnection.WithActiveWorkbook())
                {
                    // The scopes are disposed in reverse order: screen updates resume first, then
                    // calculation, then the active workbook scope ends.
                    using (await _excelConnection.WithoutCalculations())
                    {
                        using (await _excelConnection.WithoutScreenUpdates())
                        {
                            await PerformWriteback(ConnectionData, rangeRepo, cellRepo, lardRepo, sheetRepo, cellFactory, _cts.Token, _mutations, _changes);
                        }
                    }
                }

                // The one second pause only follows a completed writeback, keeping the finished
                // state visible; failed or cancelled runs close at once.
                if (ConnectionData.State == RefreshProgressState.Completed)
                {
                    await Task.Delay(1000);
                }
            }
            finally
            {
                // Runs even when the writeback throws, so listeners always get the final state and
                // InProgress is always cleared.
                CallWriteComplete(ConnectionData.State);
                InProgress = false;
            }
        }

        /// <summary>
        /// Code to execute when user clicks on pivot button.
        /// </summary>
        public void PerformPivot()
        {
            // Only sets a flag for whoever reads it after the run; nothing is pivoted here.
            ShouldPerformPivotAndFilter = true;
        }

        /// <summary>
        /// Can execute pivot and write to Excel.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>True</returns>
        private bool CanExecute_PerformPivot(object obj)
        {
            // Always true, so the pivot button is never disabled.
            return true;
        }
    }
}
