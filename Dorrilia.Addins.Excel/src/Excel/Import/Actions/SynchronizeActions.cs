/*
 * Refreshes sheets from the service, either for the selected connection (Synchronize) or for every
 * visible sheet that stores connections (SynchronizeAll). Each run creates a fresh cancellation
 * token source and checks access and that the connection's dimensions still exist in its module.
 * It then dispatches SynchronizeStart, imports each connection through HandleSynchronize, raises
 * OnSynchroniseComplete and dispatches SynchronizeEnd. UpdateOldTimeDimensions rewrites legacy
 * time dimension ids before a connection is queried. The sheet listener flag is off while
 * importing and on again afterwards, and HandleSynchronize also turns it on after each sheet.
 */
using Dorrilia.Addins.Excel.Dorrilia;
using Dorrilia.Addins.Excel.Dorrilia.Actions;
using Dorrilia.Addins.Excel.Connection.Actions;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Connection.Wizard;
using Dorrilia.Addins.Excel.Import.States;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet.Properties;
using Dorrilia.Addins.Excel.Utils;
using Dorrilia.Addins.Excel.ViewModels;
using Dorrilia.Plugins.Excel.GUI;
using Dorrilia.Redux;
using Quatavio.Service.Client;
using Quatavio.Service.Client.BModel;
using ExcelDna.Integration;
using log4net;
using Microsoft.Office.Interop.Excel;
using Ninject;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace Dorrilia.Addins.Excel.Import.Actions
{
    public static class SynchronizeActions
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Raised by RefreshToolbar, which both synchronize paths call just before dispatching
        /// SynchronizeEnd, including the error path of SynchronizeAll.
        /// </summary>
        public static event OnSynchroniseCompleteEvent OnSynchroniseComplete;

#pragma warning disable CAC001
        public static SynchronizeStartAction SynchronizeStart(bool all)
#pragma warning restore CAC001
        {
            return new SynchronizeStartAction(all);
        }

#pragma warning disable CAC001
        public static SynchronizeCurrentAction SynchronizeCurrent(QueryContext queryContext, ImportStep step)
#pragma warning restore CAC001
        {
            return new SynchronizeCurrentAction(queryContext, step);
        }

#pragma warning disable CAC001
        public static SynchronizeEndAction SynchronizeEnd()
#pragma warning restore CAC001
        {
            return new SynchronizeEndAction();
        }

#pragma warning disable CAC001
        public static SynchronizeCancelAction SynchronizeCancel()
#pragma warning restore CAC001
        {
            return new SynchronizeCancelAction();
        }   

        /// <summary>
        /// Synchronizes only the selected connection inside ExcelInteractivity.Execute, showing a
        /// wait cursor. The finally block restores the previous cursor and turns the sheet listener
        /// back on, even after the early return when dimensions changed.
        /// </summary>
        public static void Synchronize(bool firstImport)
        {
            // A new source for each run means a token cancelled during an earlier run does not
            // cancel this run's server calls.
            Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc = new CancellationTokenSource();

            ExcelInteractivity.Execute(() =>
            {
                var oldCursor = Mouse.OverrideCursor;
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    var connectionModel = Store.Instance.GetState().Connection.GetSelectedConnection();
                    ModuleActions.CheckModuleAccess(connectionModel);
                    // Read again after CheckModuleAccess so the rest of the method uses the
                    // selected connection as the store holds it after that check.
                    connectionModel = Store.Instance.GetState().Connection.GetSelectedConnection();
                    if (Store.Instance.GetState().Connection.ModulePermission)
                    {
                        UpdateOldTimeDimensions(connectionModel);

                        var wsId = connectionModel.WorkspaceId;
                        var modelId = connectionModel.ModelId;
                        var moduleId = connectionModel.ModuleId;

                        var response = DorriliaActions.ExecuteAsync(() =>
                            Store.NinjectKernel.Get<IQuatavioServiceClient>().GetDimensions(
                                wsId, modelId, moduleId, Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc.Token)).Result;

                        if (response.Status == ClientStatus.Success)
                        {
                            var dimIds = response.Item.Select(d => d.Id).ToList();
                            dimIds.Add(moduleId);

                            var connDims = connectionModel.GetAllDimensionIds();
                            // When ContainsAllDims is false, the run stops with a message and
                            // imports nothing. If the dimension fetch itself fails, this check is
                            // skipped and the import goes ahead.
                            if (!WizardActions.ContainsAllDims(connDims, dimIds, true))
                            {
                                DorriliaMessageBox.Show(null, "A major change has occurred to your module in Dorrilia - please go to Pivot & Filter to validate the orientation of your connection");
                                return;
                            }
                        }

                        SheetManager.ActivateSheetListenerOn = false;
                        // A connection with no sheets still counts as one sheet, e.g. 0 sheets
                        // gives 1 and 3 gives 3.
                        var totalSheets = connectionModel.Sheets.Count == 0 ? 1 : connectionModel.Sheets.Count;

                        Store.Instance.Dispatch(SynchronizeStart(false));

                        var queryContext = new QueryContext(1, 1, 1, 1, totalSheets, totalSheets);
                        HandleSynchronize(connectionModel, queryContext, firstImport);

                        RefreshToolbar();
                        Store.Instance.Dispatch(SynchronizeEnd());
                    }
                    else
                    {
                        DorriliaMessageBox.Show(null, "Permission denied");
                    }
                }
                finally
                {
                    Mouse.OverrideCursor = oldCursor;
                    SheetManager.ActivateSheetListenerOn = true;
                }
            });
        }

        public static void RefreshToolbar()
        {
            OnSynchroniseComplete?.Invoke();
        }

        /// <summary>
        /// Synchronizes, in worksheet order, the first stored connection of every visible sheet
        /// that passes the checks below, then re-selects the connection that was selected at the
        /// start. Any exception is logged and reported with a message after the same cleanup as a
        /// normal end.
        /// </summary>
        public static void SynchronizeAll()
        {
            Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc = new CancellationTokenSource();

            var xlApp = ExcelDnaUtil.Application as Microsoft.Office.Interop.Excel.Application;
            string currentSheetConnectionId = Store.Instance.GetState().Connection.SelectedConnection;

            ExcelInteractivity.Execute(() =>
            {
                SheetManager.ActivateSheetListenerOn = false;
                var connections = new List<ConnectionModel>();
                var permissionGranted = true;

                try
                {
                    foreach (Worksheet sheet in xlApp.Worksheets)
                    {
                        var connectionsJson = SheetProperties.GetCustomProperty(sheet, "connections");

                        // Hidden and very hidden sheets are skipped, as are sheets with no stored
                        // connections property.
                        var isVisible = sheet.Visible.Equals(XlSheetVisibility.xlSheetVisible);
                        if (isVisible && !string.IsNullOrEmpty(connectionsJson))
                        {
                            try
                            {
                                var storedConnections = StateSerializer<List<ConnectionModel>>.Deserialize(connectionsJson);
                                ConnectionModel worksheetConnection = null;

                                // Only a sheet's first stored connection is used; an empty list
                                // skips the sheet.
                                if (storedConnections.Count > 0)
                                {
                                    worksheetConnection = storedConnections[0];
                                }

                                if (worksheetConnection == null)
                                {
                                    continue;
                                }

                                // When the store already holds a connection with the same Id, that
                                // instance replaces the deserialized copy, so its current
                                // selections are used. Static object.Equals also matches two null
                                // Ids.
                                var distinctConnection = Store.Instance.GetState().Connection.Connections.Find((ConnectionModel connection) => object.Equals(connection.Id, worksheetConnection.Id));
                                if (distinctConnection != null)
                                {
                                    worksheetConnection = distinctConnection;
                                }

                                var wsId = worksheetConnection.WorkspaceId;
                                var modelId = worksheetConnection.ModelId;
                                var moduleId = worksheetConnection.ModuleId;

                                // The workspace list is fetched again for each sheet. The
                                // connection's workspace must appear in it, and a null list counts
                                // as not owned.
                                var workspaces = DorriliaActions.DRUSendGetWorkspacesHttpRequest(Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc.Token);
                                var isOwner = false;
                                if (workspaces != null)
                                {
                                    isOwner = workspaces.Find((Workspace w) => w.Id == wsId) != null;
                                }

                                var moduleResponse = ModuleActions.FetchModule(wsId, modelId, moduleId);
                                // A sheet is kept only when its workspace is owned, the module
                                // fetch succeeds, and the module has at least one line item and
                                // one cell.
                                if (isOwner && moduleResponse.Status == ClientStatus.Success && moduleResponse.Item.LineItemCount > 0 && moduleResponse.Item.CellCount > 0)
                                {
                                    var response = DorriliaActions.ExecuteAsync(() =>
                                        Store.NinjectKernel.Get<IQuatavioServiceClient>().GetDimensions(
                                            wsId, modelId, moduleId, Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc.Token)).Result;

                                    if (response.Status == ClientStatus.Success)
                                    {
                                        var dimIds = response.Item.Select(d => d.Id).ToList();
                                        dimIds.Add(moduleId);

                                        var connDims = worksheetConnection.GetAllDimensionIds();
                                        // Unlike Synchronize, a connection whose dimensions no
                                        // longer match is dropped without a message. The module
                                        // success action is dispatched before the connection is
                                        // queued.
                                        if (WizardActions.ContainsAllDims(connDims, dimIds, true))
                                        {
                                            Store.Instance.Dispatch(ModuleActions.GetModuleSuccessAction(worksheetConnection.ModelId, moduleResponse.Item));
                                            connections.Add(worksheetConnection);
                                        }
                                    }
                                }

                                // One failing sheet clears permissionGranted for the whole run,
                                // e.g. one owned sheet and one unowned sheet leave it false.
                                permissionGranted &= (moduleResponse.Status == ClientStatus.Success) & isOwner;
                            }
                            catch (Newtonsoft.Json.JsonException jsonFormatException)
                            {
                                Logger.Error("Connections cache was wrong, all stored connections are corrupted.", jsonFormatException);
                            }
                        }
                    }

                    var currentImportedSheet = 1;
                    var connectionsCount = connections.Count;

                    // Permission denied is shown only when nothing was queued and some sheet
                    // failed the access check. When nothing was queued and nothing failed, Start
                    // and End are still dispatched around an empty loop.
                    if (connectionsCount == 0 && !permissionGranted)
                    {
                        SheetManager.ActivateSheetListenerOn = true;
                        DorriliaMessageBox.Show(null, "Permission denied");
                        return;
                    }

                    Store.Instance.Dispatch(SynchronizeStart(true));

                    for (int connectionIndex = 0; connectionIndex < connectionsCount; connectionIndex++)
                    {
                        var connection = connections[connectionIndex];

                        UpdateOldTimeDimensions(connection);
                        Store.Instance.Dispatch(ConnectionActions.SelectConnection(connection.Id));

                        // Counters for this connection, e.g. the third of four gives 3 and 4, with
                        // the running sheet number carried over from the previous import.
                        var queryContext = new QueryContext(
                            connectionIndex + 1,
                            connectionsCount,
                            1,
                            currentImportedSheet,
                            1,
                            connectionsCount);
                        // Each call returns the sheet number plus one. Only the last connection is
                        // flagged, so the end-of-processing action is dispatched at most once.
                        currentImportedSheet = HandleSynchronize(
                            connection,
                            queryContext,
                            false,
                            connectionIndex == connectionsCount - 1);

                        // The import state is checked after each connection; once it is cancelled
                        // or no longer running, the remaining connections are skipped.
                        var importState = Store.Instance.GetState().Import;
                        if (importState.Cancelled || !importState.Running)
                        {
                            break;
                        }
                    }

                    SheetManager.ActivateSheetListenerOn = true;
                    Store.Instance.Dispatch(ConnectionActions.SelectConnection(currentSheetConnectionId));

                    RefreshToolbar();
                    Store.Instance.Dispatch(SynchronizeEnd());
                }
                catch (Exception e)
                {
                    Logger.Error("An error occured while refreshig workbook connections", e);
                    SheetManager.ActivateSheetListenerOn = true;
                    Store.Instance.Dispatch(ConnectionActions.SelectConnection(currentSheetConnectionId));
                    RefreshToolbar();
                    Store.Instance.Dispatch(SynchronizeEnd());
                    DorriliaMessageBox.Show(null, "An error occurred while refreshing workbook connections");
                }
            });
        }

        // This temporary method will update any connections in a model that already use the old dynamic time dimension
        // This should be using the new platform-level time dimension. If replacement fails, it's not breaking.
        public static void UpdateOldTimeDimensions(ConnectionModel connection)
        {
            if (connection == null)
            {
                return;
            }

            // The first selection key that is a legacy time id, or null if there is none.
            // Cast<long?> makes FirstOrDefault yield null rather than 0 when nothing matches.
            var oldTimeDim = connection.SelectedMemberIdsByDimensionId.Keys?.Where((long x) => IsDimensionUsingOldTimeId(x)).Cast<long?>().FirstOrDefault();
            if (oldTimeDim == null)
            {
                return;
            }

            // The replacement is the first module dimension whose id has the new time id form;
            // when there is none, the connection stays unchanged.
            var dims = PivotAndFilterViewModel.GetDimensions(connection.WorkspaceId, connection.ModelId, connection.ModuleId);
            var newTimeDim = dims.FirstOrDefault(x => IsDimensionUsingNewTimeId(x.Id));
            if (newTimeDim == null)
            {
                return;
            }

            // Both maps are rebuilt with only the legacy key replaced and the values kept. If the
            // new id is already a key, ToDictionary throws on the duplicate.
            var newSelectedMembers = connection.SelectedMemberIdsByDimensionId.Select((x) => new KeyValuePair<long, List<long>>(x.Key == oldTimeDim.Value ? newTimeDim.Id : x.Key, x.Value)).ToDictionary((x) => x.Key, (x) => x.Value);
            var newPageMembers = connection.SelectedPagesMemberIdsByDimensionId.Select((x) => new KeyValuePair<long, long>(x.Key == oldTimeDim.Value ? newTimeDim.Id : x.Key, x.Value)).ToDictionary((x) => x.Key, (x) => x.Value);
            connection.SelectedMemberIdsByDimensionId = newSelectedMembers;
            connection.SelectedPagesMemberIdsByDimensionId = newPageMembers;

            // Axis lists keep their order, because the first occurrence of the legacy id is
            // overwritten in place.
            if (connection.PageDimensionIds.Contains(oldTimeDim.Value))
            {
                connection.PageDimensionIds[connection.PageDimensionIds.IndexOf(oldTimeDim.Value)] = newTimeDim.Id;
            }
            if (connection.RowDimensionIds.Contains(oldTimeDim.Value))
            {
                connection.RowDimensionIds[connection.RowDimensionIds.IndexOf(oldTimeDim.Value)] = newTimeDim.Id;
            }
            if (connection.ColumnDimensionIds.Contains(oldTimeDim.Value))
            {
                connection.ColumnDimensionIds[connection.ColumnDimensionIds.IndexOf(oldTimeDim.Value)] = newTimeDim.Id;
            }
        }

        /// <summary>
        /// True only for these two fixed ids.
        /// </summary>
        public static bool IsDimensionUsingOldTimeId(long dimensionId)
        {
            return dimensionId == 20000000003 || dimensionId == 20000000004;
        }

        /// <summary>
        /// True when the decimal form has 12 digits and starts with 190. For example, 190000000123
        /// is true, while 19000000012 (11 digits) and 290000000123 are false; negative ids never
        /// match because they start with a minus sign.
        /// </summary>
        public static bool IsDimensionUsingNewTimeId(long dimensionId)
        {
            var dimIdString = dimensionId.ToString();
            var prefixIndex = dimIdString.IndexOf("190");
            if (prefixIndex == 0 && dimIdString.Length == 12)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Imports one sheet: builds a per-sheet context from the caller's connection counters and
        /// sheet total, dispatches the CallingServer step, then runs the query. Returns the
        /// caller's sheet number plus one, e.g. 2 gives 3, whether or not the import is still
        /// running.
        /// </summary>
        private static int HandleSingleSheetSynchronize(ConnectionModel conn, QueryContext queryContext, bool firstImport = true, bool lastConnection = true)
        {
            var sheetName = SheetManager.GetSingleSheetName(conn);
            var currentImportedSheet = queryContext.GlobalCurrentSheet;

            var queryContextSingle = new QueryContext(queryContext.CurrentConnection, queryContext.ConnectionCount, 1, currentImportedSheet, 1, queryContext.TotalSheets);
            Store.Instance.Dispatch(SynchronizeCurrent(queryContextSingle, ImportStep.CallingServer));

            ImportActions.BuildQueryData(conn, sheetName, firstImport);

            var importRunning = Store.Instance.GetState().Import.Running;
            currentImportedSheet++;

            // The end action is dispatched only when the import is still running after the query
            // and this is the last connection.
            if (importRunning && lastConnection)
            {
                Store.Instance.Dispatch(new QueryResultProcessingEndAction(sheetName));
            }

            return currentImportedSheet;
        }

        private static int HandleSynchronize(ConnectionModel conn, QueryContext queryContext, bool firstImport = true, bool lastConnection = true)
        {
            // The workbook and active sheet are captured before the import so the original sheet
            // can be re-activated afterwards.
            var xlApp = ExcelDnaUtil.Application as Microsoft.Office.Interop.Excel.Application;
            var activeWorkbook = xlApp.ActiveWorkbook;

            Worksheet selectedSheet = xlApp.ActiveSheet;
            // A fresh GUID stored as a custom property marks the active sheet. After the import,
            // the visible sheet holding it is found and activated; if none is found, focus stays
            // where the import left it.
            var selectionGuid = Guid.NewGuid().ToString();
            SheetProperties.SetCustomProperty(selectedSheet, "selectionGuid", selectionGuid);

            var currentImportedSheet = HandleSingleSheetSynchronize(conn, queryContext, firstImport, lastConnection);

            // The sheet listener is turned back on here, before the re-activation, which also
            // happens partway through SynchronizeAll.
            SheetManager.ActivateSheetListenerOn = true;
            // Reactivate the initially selected sheet.
            var selectedWorkSheet = SheetManager.FindSheetByCustomProperties(
                activeWorkbook,
                new Dictionary<string, string>()
                {
                    { "selectionGuid", selectionGuid }
                },
                XlSheetVisibility.xlSheetVisible);
            if (selectedWorkSheet != null)
            {
                selectedWorkSheet.Activate();
            }

            return currentImportedSheet;
        }

        /// <summary>
        /// Holds the calculation mode saved when interactivity is turned off and restored when it
        /// is turned on; it starts as automatic. Calls must pair off then on, since a second off
        /// call saves manual over the stored mode.
        /// </summary>
        static XlCalculation excelCalculationState = XlCalculation.xlCalculationAutomatic;
        /// <summary>
        /// Does nothing unless the host is an Interop Excel Application. Toggles Interactive and
        /// ScreenUpdating together with the calculation mode.
        /// </summary>
        public static void SetExcelInteractivity(bool interactive)
        {
            if (ExcelDnaUtil.Application is Microsoft.Office.Interop.Excel.Application xlApp)
            {
                if (interactive)
                {
                    xlApp.Calculation = excelCalculationState;
                }
                else
                {
                    excelCalculationState = xlApp.Calculation;
                    xlApp.Calculation = XlCalculation.xlCalculationManual;
                }
                xlApp.Interactive = interactive;
                xlApp.ScreenUpdating = interactive;
            }
        }

        /// <summary>
        /// Toggles only Interactive, leaving the calculation mode, screen updating and the saved
        /// calculation state untouched.
        /// </summary>
        public static void SetExcelInteractivityOnly(bool interactive)
        {
            if (ExcelDnaUtil.Application is Microsoft.Office.Interop.Excel.Application xlApp)
            {
                xlApp.Interactive = interactive;
            }
        }
    }
}
