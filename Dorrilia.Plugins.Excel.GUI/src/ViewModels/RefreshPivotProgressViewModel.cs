using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Classes;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.Models;
using Dorrilia.Plugins.Excel.GUI.Views;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    /// <summary>
    /// Pivot and filter dialog (AppController.PivotAndFilterAsync): the user pivots a clone of the connection (<see cref="Connection"/>),
    /// so a cancel leaves the sheet's connection untouched. The layout switches of the workbook settings are those of the
    /// web pivot page; this plain dialog (<see cref="Views.View"/>) pivots through <see cref="PivotAndFilterViewModel"/> and does not use them.
    /// </summary>
    public class RefreshPivotProgressViewModel : ReactiveObject, IDisposable
    {
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly ChangeLoggerFacade _changeLogger;
        private PivotAndFilterViewModel _pivot;
        private object _view;

        public RefreshPivotProgressViewModel(ISheet sheet, DorriliaConnection connection, ImmutableVector startingCell, bool isNewOrPivoted,
            bool useDefaultModuleFilterSwitches, bool groupByCode, bool groupByListName, bool groupByModuleName, bool groupByDimensionName,
            bool suppressZeroes, bool ignoreDimensionOrder, bool ascendingOrder, bool enableColorCoding, bool idAndNameSelected,
            bool treatBlankSortCellsAsZero, bool pushChangesToDorrilia, bool clearCellBackground, bool validateDisabledCells,
            bool useKeyColumnDataFormat, bool aggregateDuplicates,
            Func<IConnectionData, INamedRangeRepository, CancellationTokenSource, Task<bool>> validateConnectionDataLimit,
            IKernelFacade kernelFacade, IExcelConnection excelConnection, IReactiveMessageQueue messageQueue,
            IConnectedWorkbooksRepository connectedWorkbooksRepository, IConnectedWorksheetRepository connectedWorksheetRepository,
            IWorkspaceAccessProvider workspaceAccessProvider, ChangeLoggerFacade changeLogger, IConnectionGroupTracker connectionTracker)
        {
            Connection = (connection ?? throw new ArgumentNullException(nameof(connection))).CreateClone();
            IsNewOrPivoted = isNewOrPivoted;
            _messageQueue = messageQueue;
            _changeLogger = changeLogger;
        }

        /// <summary>The connection being pivoted (a clone of the sheet's).</summary>
        public DorriliaConnection Connection { get; }

        public bool IsNewOrPivoted { get; }

        /// <summary>Busy state of the dialog while it loads.</summary>
        public BaseProgressViewModel ProgressViewModel { get; } = new BaseProgressViewModel();

        /// <summary>When set, confirming the dialog also asks for the active worksheet to be refreshed.</summary>
        public bool ShouldRefreshConnection { get; set; }

        public PivotAndFilterViewModel Pivot { get => _pivot; private set => this.RaiseAndSetIfChanged(ref _pivot, value); }

        /// <summary>The dialog's window, made when first asked for (a field of its WPF type would keep this view model from loading without WPF).</summary>
        public View View => (View) (_view ??= new View());

        /// <summary>
        /// Prepares the pivot surface of the dialog. Environments and developer settings configure the web pivot page,
        /// which this plain dialog does not have.
        /// </summary>
        public void InitializeWebBrowser(ConnectionSheetTrackerViewModel connectionSheetTrackerViewModel,
            List<IEnvironmentSettings> environments, IDeveloperSettings developerSettings)
        {
            Pivot = new PivotAndFilterViewModel(Connection, new LimitsValueProvider(), IsNewOrPivoted);
        }

        /// <summary>
        /// The dialog's OK: false (the dialog stays open) while the pivot is not valid; otherwise logs the pivot's changes
        /// and, when asked, requests the refresh.
        /// </summary>
        public bool Confirm()
        {
            if (Pivot != null && !Pivot.ValidateConnection()) return false;
            _changeLogger?.LogChanges(Connection);
            if (ShouldRefreshConnection) _messageQueue.Publish(new RefreshWorksheetMessage());
            return true;
        }

        public void Dispose()
        {
            ProgressViewModel.Cancel();
        }
    }
}
