using System.Threading;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Business.Repository;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Plugins.Excel.GUI
{
    public partial class AppController
    {
        /// <summary>
        /// Loads the connection's dimensions and members for the pivot dialog; with <paramref name="syncConnectionWithQUATAVIO"/>
        /// the connection is first brought in line with the model. True once loaded (headers are synced next).
        /// Exceptions reach TrySyncTaskAsync, which shows them under <paramref name="title"/>.
        /// </summary>
        private async Task<bool> GetActionData(DorriliaConnection connection, string title, CellFactory cellFactory, ICellRepository cellRepo, bool syncConnectionWithQUATAVIO)
        {
            _log.Info($"GetActionData for {title}, sync: {syncConnectionWithQUATAVIO}");
            // When synced, the axes are rebuilt from the saved data first (members by ID only) and the sync fills them from the
            // model; otherwise the connection is taken as its last refresh left it.
            if (syncConnectionWithQUATAVIO)
            {
                await ConnectionHelper.PopulatePivotablesInConnection(connection);
                BoundViewRepository viewRepo = connection is ViewConnection view ? _kernelFacade.FetchViewRepository().BindTo(view) : null;
                await ConnectionHelper.SynchroniseConnectionWithQUATAVIO(connection, _kernelFacade.FetchWorkspaceRepository(),
                    _kernelFacade.FetchModelRepository().BindTo(connection), _kernelFacade.FetchModuleRepository().BindTo(connection),
                    _kernelFacade.FetchDimensionRepository().BindTo(connection), _kernelFacade.FetchDimensionMemberRepository().BindTo(connection),
                    _kernelFacade.FetchLineItemRepository().BindTo(connection), viewRepo, false, false, CancellationToken.None);
            }
            return true;
        }

        /// <summary>Reads the connection's header cells (from <paramref name="startingCell"/>) back from the active sheet.</summary>
        private async Task SyncViewHeaders(DorriliaConnection connection, ImmutableVector startingCell, ICellRepository cellRepo)
        {
            _log.Info($"SyncViewHeaders from {startingCell}");
            var sheet = await _kernelFacade.SheetRepository.GetActiveSheet();
            await ConnectionHelper.SyncConnectionWithSheet(_kernelFacade.NamedRangeRepository, cellRepo, _kernelFacade.CellFactory, connection, sheet);
        }

        /// <summary>Refreshes the given sheet's connection in the refresh dialog; false when the sheet has none.</summary>
        private async Task<bool> RefreshWorksheetAsync(ISheet sheet)
        {
            if (!_connectionTracker.TryGetConnection(sheet.ID, out var connection)) return false;
            return await PerformRefresh(sheet, connection, ProgressType.Refresh);
        }

        /// <summary>Without a pivot the connection keeps its layout; the dialog's copy becomes the sheet's connection, its selections
        /// (page member) saved as the refresh reads them, and marked so the following refresh reloads it.</summary>
        private void SyncActionsOnly(DorriliaConnection connection)
        {
            connection.NeedsRefresh = true;
            connection.SetPersistentData();
            if (_connectionTracker.TryGetSheetMetaData(ActiveConnection.Guid, out var sheetMetaData)) _connectionTracker.AddOrUpdate(sheetMetaData, connection);
            ActiveConnection = connection;
        }
    }
}
