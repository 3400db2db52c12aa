/*
 * Handles logout, remapping an existing connection and creating a new one in the active workbook,
 * plus the checks and group expansion those flows use. Remap and create both refuse to start while
 * a cell is being edited, while the workbook structure is locked, or when no user is logged in.
 * They then show a modal CreateConnectionView on a CreateConnectionViewModel and, after OK, update
 * ActiveConnection, the connection tracker and the connected worksheet repository. Creation may
 * expand one connection into several copies, each written to its own sheet. The view model is
 * disposed in a finally block on every exit path once it has been created.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Dorrilia.Core.WPF.UI;
using Dorrilia.CoreLib;
using Dorrilia.CoreLib;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.CoreLib.Threading.Tasks;
using Dorrilia.Integrations.Authentication.UI.Messages;
using Dorrilia.Integrations.Common;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Integrations.Connection.Models;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Data;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.Models;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.Views;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Dorrilia.Plugins.Logging.ProcessMetrics;
using Dorrilia.Spreadsheet;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Excel.Extensions;
using Dorrilia.Spreadsheet.Excel.Interfaces;
using static Dorrilia.Spreadsheet.Extensions;
using Dorrilia.Spreadsheet.Interfaces;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;
using ExcelDna.Integration;
using Microsoft.Win32;
using Newtonsoft.Json;
using Cursor = System.Windows.Forms.Cursor;
using Cursors = System.Windows.Forms.Cursors;
using UIStrings = Dorrilia.Plugins.Excel.GUI.UIStrings;
namespace Dorrilia.Plugins.Excel.GUI
{
    public partial class AppController : ISessionManager, IDisposable
    {
        #region ISessionManager implementation
        /// <summary>
        /// Either hands logout to a universal logout message, or clears per-connection data, the
        /// user stream, workspaces and session ids, then starts the update checker.
        /// </summary>
        public void LogoutUser(bool isUniversalLogout = false)
        {
            // With no current data source but known environment settings, and not already in a
            // universal logout, the logout is delegated instead of done here.
            if (_currentDataSource == null && _currentEnvironmentSettings is object && !isUniversalLogout)
            {
                // On this path no local state is cleared; the return skips everything below,
                // including setting the log context.
                _messageQueue.Publish(new TryUniversalLogoutMessage(null, environmentSettings: _currentEnvironmentSettings));
                return;
            }
            _log.SetContext(UserActions.Logout);
            // With no logged-in user there is nothing to clear, so the method logs and returns
            // before touching connections or session state.
            if (_currentUser == null)
            {
                _log.Info("Logout User is null .'. Nothing to log out!");
                return;
            }
            foreach (var connection in GetAllWorkBookConnections())
            {
                // The flag passed is true only for the connection that is currently active.
                connection.ClearDimensionAndMemberData(connection == ActiveConnection);
            }

            // Pushes null to subscribers of the user stream to signal that no user is logged in.
            _userStream.OnNext(null);

            _workspaceAccessProvider.SetWorkspaces(null);
            _sessionIds.Clear();
            _log.Info($"User {UserID} Logged Out @ {DateTime.Now}");
            // The background worker gets a tuple of this method's name, an empty string and the
            // calling thread's dispatcher.
            _updateChecker.RunWorkerAsync(argument: Tuple.Create(MethodBase.GetCurrentMethod().Name, "", Dispatcher.CurrentDispatcher));
        }

        public async Task<bool> RemapConnectionAsync()
        {
            // With no active connection there is nothing to remap, so the dialog is never shown.
            if (ActiveConnection == null)
                return false;
            // Only the success flag is passed on; the remapped connection in the tuple is dropped.
            return (await TryRemapConnectionAsync(ActiveConnection.Guid)).Item1;
        }

        /// <summary>
        /// Returns (success, connection). Success is true only when the dialog is confirmed and the
        /// connected worksheet for the connection's original sheet ID is found and saved.
        /// </summary>
        public async Task<(bool, DorriliaConnection)> TryRemapConnectionAsync(Guid connectionId)
        {
            // -- Connection needs a reference to the CellRepositoryExcelImpl so we need
            // to make one here where we have the excel threading context.
            _log.SetContext(UserActions.EditConnection);
            _log.Info("RemapConnectionAsync started...");

            // Hide Changes View if it's open
            if (_windowTracker.ActiveWindow.HasValue)
            {
                // The changes view is hidden before the modal dialog opens.
                _messageQueue.Publish(new HideChangesViewMessage(_windowTracker.ActiveWindow.Value));
            }

            CreateConnectionViewModel vm = null;

            // The wait cursor scope covers the checks, the dialog and the follow-up saves, and
            // ends on every return.
            using (new WaitCursor())
            {
                try
                {
                    // Remapping is refused while Excel is in cell edit mode.
                    if (_excelConnection.IsEditing)
                    {
                        DorriliaMessageBox.Show(null, UIStrings.MessageDlg_StopCellEditing);
                        _log.Info("RemapConnectionAsync returning false early: Connection.IsEditing");
                        return (false, null);
                    }

                    // A locked workbook structure also stops the remap before any dialog is shown.
                    if (_excelConnection.IsWorkbookStructureLocked)
                    {
                        DorriliaMessageBox.Show(null, UIStrings.MessageDlg_WorkbookStructureLocked);
                        _log.Info("RemapConnectionAsync returning false early: Workbook is locked");
                        return (false, null);
                    }

                    // Only the login flag is checked, so the null sheet and connection arguments
                    // are not used.
                    if (!CanUserContinue(null, null, DorriliaCheck.UserIsLoggedIn))
                    {
                        _log.Info("RemapConnectionAsync returning false early: User Cannot continue");
                        return (false, null);
                    }

                    Cursor.Current = Cursors.WaitCursor;

                    ICellRepository cellRepo = _kernelFacade.CellRepository;
                    // The workbook name this returns is not used here.
                    await _excelConnection.GetNameOfActiveWorkbookAsync().ContinueOnCurrentThread();

                    // An unknown ID gives a null connection, so this returns (false, null) in
                    // effect.
                    DorriliaConnection connection = _connectionTracker.GetConnection(connectionId);
                    if (connection == null)
                    {
                        return (false, connection);
                    }

                    // The sheet ID is captured before the dialog and used afterwards to find the
                    // same sheet again.
                    if (!_connectionTracker.TryGetSheetId(connection.Guid, out var sheetID))
                    {
                        _log.Info("RemapConnectionAsync returning false early: sheetConnection is null");
                        return (false, null);
                    }

                    Cursor.Current = Cursors.WaitCursor;

                    // A multi-sheet connection gets a view model built with its whole group, so
                    // the dialog works on every member. A single connection gets a view model for
                    // itself alone. Both use a default layout position and no workbook settings.
                    if (connection.IsMultiSheet)
                    {
                        var connectionGroupArray = _connectionTracker.GetGroupedConnectionsByConnection(connection).connections.ToArray();
                        vm = new CreateConnectionViewModel(
                            connection,
                            connectionGroupArray,
                            _kernelFacade,
                            _kernelFacade.QuatavioServer,
                            layoutAxisPosition: default,
                            workbookSettings: null,
                            _limitsValueProvider,
                            _limitsValueProvider,
                            _applicationHostInformationProvider,
                            _excelStringProvider,
                            _messageQueue,
                            _workbookTracker);
                    }
                    else
                    {
                        vm = new CreateConnectionViewModel(
                            connection,
                            _kernelFacade,
                            _kernelFacade.QuatavioServer,
                            layoutAxisPosition: default,
                            workbookSettings: null,
                            _limitsValueProvider,
                            _limitsValueProvider,
                            _applicationHostInformationProvider,
                            _excelStringProvider,
                            _messageQueue,
                            _workbookTracker);
                    }
                    // ShowDialog returns a nullable bool; both false and null count as a cancel
                    // below.
                    var result = new CreateConnectionView { DataContext = vm }.ShowDialog();

                    if (result == false || result is null)
                    {
                        _log.Info("RemapConnectionAsync returning false early: ShowDialog Cancelled");
                        return (false, null);
                    }

                    // Sheets are re-read after the dialog closes and matched by the ID captured
                    // earlier, so the match does not depend on the sheet's name.
                    IEnumerable<ISheet> sheets = await _kernelFacade.SheetRepository.Read();
                    var connectionSheet = sheets.Where(i => i.ID == sheetID).FirstOrDefault();
                    if (connectionSheet is null)
                    {
                        _log.Info("RemapConnectionAsync returning false early: sheetConnection is null");
                        return (false, null);
                    }

                    // The matched sheet is activated by its current name before the new connection
                    // is applied.
                    await _excelConnection.SetActiveSheet(connectionSheet.Name);

                    // The edited connection comes back through the view model; a null value means
                    // there is nothing to apply.
                    var newConnection = vm.ExistingConnection;

                    if (newConnection == null)
                    {
                        return (false, null);
                    }

                    // The new connection keeps the sheet ID of the one it replaces.
                    newConnection.SheetId = connectionSheet.ID;

                    // The new connection becomes active before the tracker entries are replaced.
                    ActiveConnection = newConnection;
                    // reset the connection group tracker representation
                    _connectionTracker.AddOrUpdateInGroup(newConnection);
                    _connectionTracker.AddOrUpdateInSheets(newConnection);

                    // For a multi-sheet connection, each member of the edited group is
                    // re-registered. A member's data is saved only when both its sheet ID and its
                    // connected worksheet are found; others are skipped without any message.
                    if (newConnection.IsMultiSheet)
                    {
                        foreach (DorriliaConnection conn in vm.ExistingConnectionGroup)
                        {
                            _connectionTracker.AddOrUpdateInGroup(conn);
                            _connectionTracker.AddOrUpdateInSheets(conn);
                            if (_connectionTracker.TryGetSheetId(conn.Guid, out var multiSheetID)
                                && _connectedWorksheetRepository.TryGetConnectedWorksheet(multiSheetID, out var connectedWorksheet))
                            {
                                _connectedWorksheetRepository.SaveWorksheetConnectionData(connectedWorksheet.Id, conn);
                            }
                        }
                    }

                    // The result reflects only the primary sheet's save. If that worksheet is
                    // missing this returns (false, newConnection), even though ActiveConnection
                    // and the tracker were already updated.
                    bool result2 = false;
                    if (_connectedWorksheetRepository.TryGetConnectedWorksheet(sheetID, out var worksheet))
                    {
                        _connectedWorksheetRepository.SaveWorksheetConnectionData(worksheet.Id, newConnection);
                        result2 = true;
                    }
                    return (result2, newConnection);
                }
                catch (Exception e)
                {
                    // Any failure is logged, reported with a generic message and turned into
                    // (false, null); it is not rethrown.
                    _log.Error($"RemapConnectionAsync Exception caught: {e.Message}");
                    DorriliaMessageBox.Show(null, "Dorrilia Error", $"Remap connection has failed: An unknown exception has occurred.");
                    return (false, null);
                }
                finally
                {
                    // The view model is disposed on every exit after it has been created,
                    // including the early returns.
                    vm?.Dispose();
                }
            }
        }

        /// <summary>
        /// Gets the user's design from the dialog, then writes one or more connections, each into
        /// its own sheet. isWritable sets the RW/RO log context and the view model's IsWritable.
        /// Returns false on an early refusal or cancel, and true after the write loop even if a
        /// write stopped it. Exceptions are rethrown.
        /// </summary>
        public async Task<bool> CreateConnectionAsync(bool isWritable = false)
        {
            // -- Connection needs a reference to the CellRepositoryExcelImpl so we need
            // to make one here where we have the excel threading context.
            #region DorriliaConnection Creation

            _log.SetContext(UserActions.AddConnection, isWritable ? "RW" : "RO");
            _log.Info("CreateConnectionAsync started...");

            // Hide Changes View if it's open
            if (_windowTracker.ActiveWindow.HasValue)
            {
                // The changes view is hidden before the modal dialog opens.
                _messageQueue.Publish(new HideChangesViewMessage(_windowTracker.ActiveWindow.Value));
            }

            CreateConnectionViewModel vm = null;

            using (new WaitCursor())
            {
                try
                {
                    // Creation is refused while Excel is in cell edit mode.
                    if (_excelConnection.IsEditing)
                    {
                        DorriliaMessageBox.Show(null, UIStrings.MessageDlg_StopCellEditing);
                        _log.Info("CreateConnectionAsync returning false early: Connection.IsEditing");
                        return false;
                    }

                    if (_excelConnection.IsWorkbookStructureLocked)
                    {
                        DorriliaMessageBox.Show(null, UIStrings.MessageDlg_WorkbookStructureLocked);
                        _log.Info("CreateConnectionAsync returning false early: Workbook is locked");
                        return false;
                    }

                    // The active sheet may be null; that case is handled by creating a new sheet
                    // below.
                    var sheet = await _kernelFacade.SheetRepository.GetActiveSheet().ContinueOnCurrentThread();
                    // The sheet-lock check applies only when there is an active sheet to write
                    // into.
                    if (sheet != null && _excelConnection.IsActiveSheetLocked)
                    {
                        DorriliaMessageBox.Show(null, UIStrings.MessageDlg_SheetLocked);
                        _log.Info("CreateConnectionAsync returning false early: IsActiveSheetLocked is true");
                        return false;
                    }

                    // Only the login flag is checked here; the worksheet-empty check comes later
                    // and only for the reuse path.
                    if (!CanUserContinue(null, null, DorriliaCheck.UserIsLoggedIn))
                    {
                        _log.Info("CreateConnectionAsync returning false early: User Cannot continue");
                        return false;
                    }

                    Cursor.Current = Cursors.WaitCursor;

                    ICellRepository cellRepo = _kernelFacade.CellRepository;
                    var workbookName = await _excelConnection.GetNameOfActiveWorkbookAsync().ContinueOnCurrentThread();
                    var sheets = await _kernelFacade.SheetRepository.Read().ContinueOnCurrentThread();
                    // A free name based on "Sheet" is computed from the current sheet names; it is
                    // only used if a new sheet has to be added.
                    var validName = ExcelHelper.GetValidSheetName(sheets.Select(x => x.Name), "Sheet");

                    // Settings are looked up by the active workbook's name and passed to both the
                    // dialog and PerformWrite.
                    var workbookSettings = FetchDefaultOrSavedWorkbookSettings(workbookName);

                    var layoutPosition = ImmutableVector.Zero;
                    // A new sheet is added when there is no active sheet or a connection is
                    // already active, and the layout then starts at the zero vector. Otherwise the
                    // active sheet is reused: the user must accept overwriting any data, and the
                    // layout starts at the active cell.
                    if (sheet == null || ActiveConnection != null)
                    {
                        // The structure lock is checked again right before a sheet is added.
                        if (_excelConnection.IsWorkbookStructureLocked)
                        {
                            DorriliaMessageBox.Show(null, UIStrings.MessageDlg_WorkbookStructureLocked);
                            _log.Info("CreateConnectionAsync returning false early: Connection.IsWorkbookStructureLocked");
                            return false;
                        }
                        sheet = new Sheet(validName, workbookName);
                        // A failed sheet add throws; the catch below shows the message and
                        // rethrows it.
                        var addSheetResult = await _kernelFacade.SheetRepository.Create(sheet).ContinueOnCurrentThread();
                        if (!addSheetResult)
                        {
                            _log.Error($"CreateConnectionAsync !addSheetResult: Could not add sheet with name {validName}");
                            throw new Exception($"Could not add sheet with name {validName}");
                        }
                    }
                    else
                    {
                        if (!CanUserContinue(null, null, DorriliaCheck.WorksheetIsEmpty))
                        {
                            _log.Info("CreateConnectionAsync returning false early: Worksheet is not empty");
                            return false;
                        }

                        layoutPosition = await cellRepo.GetActiveCellPosition().ContinueOnCurrentThread();
                    }

                    Cursor.Current = Cursors.WaitCursor;
                    // sheet is non-null here, either the active sheet or the one just created, so
                    // sheet.ID is safe to read.
                    vm = new CreateConnectionViewModel(
                        _kernelFacade,
                        _kernelFacade.QuatavioServer,
                        layoutPosition,
                        workbookSettings,
                        _limitsValueProvider,
                        _limitsValueProvider,
                        _applicationHostInformationProvider,
                        _excelStringProvider,
                        _messageQueue,
                        _workbookTracker,
                        sheet.ID)
                    {
                        IsWritable = isWritable
                    };
                    var result = new CreateConnectionView { DataContext = vm }.ShowDialog();

                    // Cancelling returns false; the sheet added above, if any, stays in the
                    // workbook.
                    if (result == false || result is null)
                    {
                        _log.Info("CreateConnectionAsync returning false early: ShowDialog Cancelled");
                        return false;
                    }

                    // Add Special Behaviors to newConnection
                    var uniqueConnectionColor = _kernelFacade.SheetTabStyleController.GetSheetTabColor(vm.Connection.Guid, _connectionTracker);
                    var uniquePrefixName = _kernelFacade.SheetTabStyleController.GenerateValidPrefixName(vm.Name, _connectionTracker);

                    // Counts the connections processed. The first reuses the sheet chosen above;
                    // each later one gets a newly created sheet.
                    int connectionIndex = 0;
                    // For a single-sheet connection this list holds just vm.Connection; for a
                    // multi-sheet one it holds one copy per page-member combination.
                    var groupConnections = await GenerateGroupConnectionsAsync(vm.Connection, vm.PivotAndFilterVM.IsMultisheetConnection, vm.SelectedConnectionObject.Module);
                    bool isMultiSheet = vm.PivotAndFilterVM.IsMultisheetConnection;
                    if (isMultiSheet)
                    {
                        // only need to save multi sheet group guid upon initial creation
                        AddGroupToConnectionTracker(new MultiSheetGrouping(vm.Connection.Guid, vm.PivotAndFilterVM.IsSyncGroupConnection), Enumerable.Empty<DorriliaConnection>());
                        PersistConnectionGroups(sheet.WorkbookName, GetGroups());
                    }

                    foreach (var connection in groupConnections)
                    {
                        if (connectionIndex != 0)
                        {
                            // Later sheet names are based on the connection name and checked
                            // against the names read before the loop.
                            sheet = new Sheet(ExcelHelper.GetValidSheetName(sheets.Select(x => x.Name), vm.Name), workbookName);
                            var addSheetResult = await _kernelFacade.SheetRepository.Create(sheet).ContinueOnCurrentThread();
                            if (!addSheetResult)
                            {
                                _log.Error($"CreateConnectionAsync !addSheetResult: Could not add sheet with name {validName}");
                                throw new Exception($"Could not add sheet with name {validName}");
                            }
                        }

                        // The index is incremented before styling, so the multi-sheet tab styler
                        // receives 1-based positions. For example, three group connections are
                        // styled as 1 of 3, 2 of 3 and 3 of 3.
                        connectionIndex += 1;
                        // Each connection is tied to the sheet it is about to be written into.
                        connection.SheetId = sheet.ID;
                        bool updateSheetTabResult = false;
                        if (isMultiSheet)
                        {
                            updateSheetTabResult = await _kernelFacade.SheetTabStyleController.UpdateMultiSheetTabStyle(uniquePrefixName,
                                                                                                                        connectionIndex,
                                                                                                                        groupConnections.Count,
                                                                                                                        sheet,
                                                                                                                        uniqueConnectionColor,
                                                                                                                        _kernelFacade.SheetRepository).ContinueOnCurrentThread();
                        }
                        else
                        {
                            updateSheetTabResult = await _kernelFacade.SheetTabStyleController.UpdateSingleSheetTabStyle(uniquePrefixName,
                                                                                                                        sheet,
                                                                                                                        uniqueConnectionColor,
                                                                                                                        _kernelFacade.SheetRepository).ContinueOnCurrentThread();
                        }

                        // A failed tab-style update throws, which ends the whole creation through
                        // the catch below.
                        if (!updateSheetTabResult)
                        {
                            _log.Error($"CreateConnectionAsync !updateSheetTabResult: Could not set active sheet name to {sheet.Name}");
                            throw new Exception(($"Could not set active sheet name to {validName}"));
                        }
                        // The result starts as false, so it stays false if the write never runs.
                        bool? performWriteResult = false;
                        // The write starts inside the logged action, and its task is awaited
                        // before the result is read.
                        Task writeTask = Task.CompletedTask;
                        // If the logging action never invokes the delegate, writeTask stays
                        // completed, the result stays false and the loop stops.
                        _log.LogAction(UserActions.AddConnection, () => { writeTask = Write(); });
                        await writeTask;

                        // After a successful write, the connection is linked to the sheet's
                        // metadata, that metadata is persisted, the toolbar is shown and the
                        // connection becomes active. As a result, ActiveConnection ends as the
                        // last connection written.
                        async Task Write()
                        {
                            performWriteResult = await PerformWrite(sheet, connection, layoutPosition, workbookSettings, ProgressType.Create);
                            if (performWriteResult == true)
                            {
                                var sheetMetadata = new SheetMetadata(sheet.ID, uniquePrefixName, uniqueConnectionColor, sheet.Name);
                                AddConnectionToSheet(sheetMetadata, connection);
                                PersistSheetMetaData(sheet, sheetMetadata);
                                ShowToolbar = true;
                                ActiveConnection = connection;
                            }
                        }

                        // The first write that returns false or null stops the remaining group
                        // connections. Sheets already written stay, and the method still returns
                        // true.
                        if (performWriteResult != true)
                        {
                            break;
                        }
                    }

                    return true;
                }
                catch (Exception e)
                {
                    // The error is logged and shown to the user, then rethrown so the caller also
                    // sees the failure.
                    _log.Error($"CreateConnectionAsync Exception caught: {e.Message}");
                    DorriliaMessageBox.Show(null, "Dorrilia Error", e.Message);
                    throw;
                }
                finally
                {
                    // The view model is disposed on every exit after creation, including early
                    // returns and the rethrow.
                    vm?.Dispose();
                }
            }
            #endregion
        }

        #endregion

        /// <summary>
        /// populates the set of connections that will be populated into sheets
        /// </summary>
        /// <returns>
        /// list of connections
        /// </returns>
        private async Task<List<DorriliaConnection>> GenerateGroupConnectionsAsync(Dorrilia.Integrations.Connection.DorriliaConnection parentConnection, bool isMultisheet, Dorrilia.Plugins.Data.Models.Module module)
        {
            // The result is in the order produced by the combination enumeration, and the create
            // loop writes sheets in that order.
            List<DorriliaConnection> connectionList = new List<DorriliaConnection>();
            if (isMultisheet)
            {
                // Each combination maps a dimension ID to the page member selected for it, and
                // each combination yields one copy of the parent.
                var pageMemberCombinations = parentConnection.GetAllSelectedPageMemberCombinations();
                foreach (var combination in pageMemberCombinations)
                {
                    var connectionCopy = parentConnection.CreateCopy();
                    // need to change the page selection for viewconnections
                    long[] selectedPageMemberIds = combination.Select(kvp => kvp.Value.ID).ToArray();
                    // Copies point back to the parent's Guid, the same key the multi-sheet
                    // grouping is registered under.
                    connectionCopy.GroupId = parentConnection.Guid;
                    connectionCopy.ActivePageMemberByDimID = combination;
                    // Only view connections refetch their dimensions and view definition for the
                    // copy's page selection, then split them into page, row and column dimensions.
                    // Other connection types keep the copied layout as it is.
                    if (connectionCopy is ViewConnection viewConnection)
                    {
                        var dimensionMembers = await ConnectionHelper.GetDimensionsAndMembersAsync(viewConnection.WorkspaceID,
                            viewConnection.ModelID,
                            viewConnection.ModuleID,
                            module,
                            viewConnection.ViewID,
                            selectedPageMemberIds,
                            _kernelFacade.FetchDimensionRepository(),
                            _kernelFacade.FetchDimensionMemberRepository(),
                            _kernelFacade.FetchLineItemRepository());

                        viewConnection.ViewDefinition = await _kernelFacade.FetchViewRepository().Read(viewConnection.WorkspaceID, viewConnection.ModelID, viewConnection.ModuleID, viewConnection.ViewID, selectedPageMemberIds);
                        ConnectionHelper.PivotAccordingToView(viewConnection.ViewDefinition, dimensionMembers, out var pageDimAndMembers, out var rowDimsAndMemb, out var colDimsAndMemb);
                        viewConnection.PageDimensions = pageDimAndMembers;
                        viewConnection.ColumnDimensions = colDimsAndMemb;
                        viewConnection.RowDimensions = rowDimsAndMemb;
                    }
                    connectionList.Add(connectionCopy);
                }
            }
            else
            {
                // Without multi-sheet, the parent itself is returned rather than a copy, and the
                // module argument is not used.
                connectionList.Add(parentConnection);
            }

            return connectionList;
        }

        [SuppressMessage("Style", "IDE0060:Promote unused parameter", Justification = "<Pending>")]
        private bool CanUserContinue(ISheet sheet, DorriliaConnection connection, DorriliaCheck checkItem)
        {
            using (new WaitCursor())
            {
                // Short-circuiting means the sheet is tested only when that flag is set, and the
                // prompt appears only if the sheet has data. Cancel stops the flow, while OK lets
                // later checks run.
                if (checkItem.HasFlag(DorriliaCheck.WorksheetIsEmpty) &&
                    _excelConnection.DoesWorksheetAlreadyHaveData() &&
                    DorriliaMessageBox.Show(null, UIStrings.MessageDlg_Warning, UIStrings.MessageDlg_CurrentSheetContainsData,
                        MessageBoxButton.OKCancel) == DorriliaDlgResult.Cancel)
                {
                    _log.Info("CanUserContinue returning false early: Cancelled, sheet contains data");
                    return false;
                }

                // A missing user shows a please-log-in message before returning false.
                if (checkItem.HasFlag(DorriliaCheck.UserIsLoggedIn) && _currentUser == null)
                {
                    DorriliaMessageBox.Show(null, UIStrings.MessageDlg_InsufficientPermissionTitle,
                        UIStrings.MessageDlg_PleaseLogIn);
                    _log.Info("CanUserContinue returning false early: User not logged in");
                    return false;
                }

                // A null connection fails only when HasConnection is requested.
                if (checkItem.HasFlag(DorriliaCheck.HasConnection) &&
                    connection == null)
                {
                    DorriliaMessageBox.Show(null, UIStrings.MessageDlg_CloneConnectionTitle,
                        UIStrings.MessageDlg_NoConnectionData, MessageBoxButton.OK);
                    _log.Info("CanUserContinue returning false early: connection is not active");
                    return false;
                }

                // A missing sheet fails without any message to the user, only a log entry.
                if (checkItem.HasFlag(DorriliaCheck.HasSheet) &&
                    sheet == null)
                {
                    _log.Info("CanUserContinue returning false early: Sheet mismatch");
                    return false;
                }

                // The property pattern does not match a null connection, so a null connection
                // passes this check.
                if (checkItem.HasFlag(DorriliaCheck.ViewHasUnrefreshedChanges) && connection is { NeedsRefresh: true })
                {
                    _log.Info("CanUserContinue returning false early: connection needs a refresh");
                    return false;
                }

                if (checkItem.HasFlag(DorriliaCheck.ConnectionAndSheetPaired))
                {
                    // Passes only when the tracker maps the sheet's ID to a connection with the
                    // same Guid as the one given. A null connection, a null sheet or no tracker
                    // connections all fail it.
                    var sheetConnectionFound =
                        connection is not null
                        && sheet is not null
                        && _connectionTracker.Connections is not null
                        && _connectionTracker.TryGetConnection(sheet.ID, out var conn)
                        && conn.Guid == connection.Guid;

                    if (!sheetConnectionFound)
                    {
                        _log.Info("CanUserContinue returning false early: Connection and Sheet mismatch");
                        return false;
                    }
                }
            }

            // Returns true when every requested check passes, and also when no flags are set.
            return true;
        }
    }
}
