/*
 * Implements the AppController flows for duplicating a sheet's connection, choosing data sources,
 * pivoting and filtering a connection, and refreshing one sheet, a group of sheets or every sheet
 * in the workbook. Most public entry points first turn the request away while Excel is in cell
 * edit mode or a sheet or workbook is locked. They then run CanUserContinue checks, plus
 * UserHasPermissionAndModuleOK for pivoting, before opening a modal dialog whose view model does
 * the work. ActiveConnection and _connectionTracker, which links sheet metadata to connections and
 * groups connections across sheets, are the shared state these methods read and change. Pivot and
 * filter ends in PerformWrite, in a published message for grouped connections, or in a refresh,
 * and a UI refresh can call PivotAndFilterAsync(false) again when its view model asks for it.
 */
#region Using

using Dorrilia.Authentication.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Dorrilia.Core.WPF.UI;
using Dorrilia.CoreLib;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.CoreLib.Threading.Tasks;
using Dorrilia.Integrations.Authentication;
using Dorrilia.Integrations.Common.Settings.Extensions;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Exceptions;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Integrations.Connection.Models;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Business.Exceptions;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Classes;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Dorrilia.Plugins.Excel.GUI.Converters;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.Models;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.Views;
using Dorrilia.Plugins.Logging.ProcessMetrics;
using Dorrilia.Spreadsheet.Excel.Interfaces;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;

#endregion

namespace Dorrilia.Plugins.Excel.GUI
{
    /// <summary>
    /// Encapsulates the logic for the Dorrilia Plugin Excel Addin.
    /// </summary>
    public partial class AppController : ISessionManager, IDisposable
    {
#region Private Methods

        /// <summary>
        /// Validates user has access to workspace and sheet limits are ok
        /// </summary>
        /// <param name="sheet">sheet to validate limits on</param>
        /// <param name="connection">connection to validate against</param>
        /// <param name="title">title of message box to display</param>
        /// <param name="message">message of the message box to display</param>
        /// <returns>user has permission and sheet limits ok</returns>
        private bool UserHasPermissionAndModuleOK(ISheet sheet, DorriliaConnection connection, DorriliaCheck2 checkItem, out string title, out string message)
        {
            // Both outputs start as the permission-denied message, under a title that depends on
            // whether the active connection is a ViewConnection. Every false return below keeps
            // these values except the dimension-limit failure, which replaces them with the module
            // warning.
            title = ActiveConnection is ViewConnection ? UIStrings.ViewDlg_Title : UIStrings.PivotFilterDlg_Title;
            message = UIStrings.ProgressMessage_PermissionDenied;
            // The permission check runs only when its flag is set. A null connection fails it at
            // once, and a false answer from the workspace access provider fails it too.
            if (checkItem.HasFlag(DorriliaCheck2.UserHasPermission))
            {
                if (connection == null)
                {
                    _log.Info("CanUserContinue returning false early: Check user permission, connection is null");
                    return false;
                }
                var permit = _workspaceAccessProvider.CheckUserAccess(connection);
                if (!permit)
                {
                    return false;
                }
            }
            // The dimension check reads its workspace, model and module ids from the tracker's
            // ActiveConnection, not from the connection argument. It forces a metadata refresh
            // before reading the module so the limits are checked against current dimensions.
            if (checkItem.HasFlag(DorriliaCheck2.DimensionMemberLimit))
            {
                var moduleRepo = _kernelFacade.FetchModuleRepository();
                Module module = null;
                // The block hands its result out only through the captured module variable, which
                // is checked right after this call.
                ThreadResolver.AsyncToSync(async () =>
                {
                    try
                    {
                        // A false result from the metadata refresh is turned into an exception.
                        // That sends control to the catch below and leaves module null.
                        if (!await moduleRepo.ForceMetadataRefresh(
                                _connectionTracker.ConnectionSheetTrackerViewModel.ActiveConnection.WorkspaceID,
                                _connectionTracker.ConnectionSheetTrackerViewModel.ActiveConnection.ModelID,
                                _connectionTracker.ConnectionSheetTrackerViewModel.ActiveConnection.ModuleID,
                                CancellationToken.None))
                        {
                            throw new Exception("Refresh Metadata failed");
                        }

                        module = await moduleRepo.Read(
                            _connectionTracker.ConnectionSheetTrackerViewModel.ActiveConnection.WorkspaceID,
                            _connectionTracker.ConnectionSheetTrackerViewModel.ActiveConnection.ModelID,
                            _connectionTracker.ConnectionSheetTrackerViewModel.ActiveConnection.ModuleID, CancellationToken.None);
                    }
                    catch (Exception e)
                    {
                        // Failures are only logged and never rethrown, so any error in the refresh
                        // or the read shows up to the caller as a null module.
                        _log.Error("CanUserContinue Exception caught checking DimensionMemberLimit: " + e.Message);
                    }
                });
                // A module that could not be read fails with the default permission-denied title
                // and message, not the module warning.
                if (module == null)
                {
                    return false;
                }
                // When the dimensions exceed the limits, the title changes to the module access
                // error. The message is built by ModuleWarningConverter from four values in a
                // fixed order: dimensions, member limit, cell count and module name.
                if (module != null && CheckDimensionSizeLimits(module.Dimensions) == false)
                {
                    ModuleWarningConverter converter = new ModuleWarningConverter();
                    title = UIStrings.MessageDlg_ModuleAccessErrorTitle;
                    message = (string)converter.Convert(new object[] {module.Dimensions, _limitsValueProvider.DimensionMemberLimit, module.CellCount, module.Name},
                        null, null, System.Globalization.CultureInfo.CurrentCulture);
                    return false;
                }
            }
            // On success both outputs are reset to empty strings, so callers only show a message
            // box on a false return.
            title = string.Empty;
            message = string.Empty;
            return true;
        }
#endregion

#region Public Methods

        /// <summary>
        /// Opens a connection to a new workbook
        /// </summary>
        /// <returns>true if completed, false if aborted</returns>
        public async Task<bool> DuplicateConnectionAsync()
        {
            // Sets the log context so later entries in this flow are filed under
            // DuplicateConnection.
            _log.SetContext(UserActions.DuplicateConnection);
            _log.Info("DuplicateConnectionAsync started...");

            // The guards run in a fixed order: cell editing, locked workbook structure, then
            // locked active sheet. Each one shows its own message and returns false before any
            // state is touched.
            if (_excelConnection.IsEditing)
            {
                DorriliaMessageBox.Show(null, UIStrings.MessageDlg_StopCellEditing);
                _log.Info("DuplicateConnectionAsync returning early: connection.IsEditing");
                return false;
            }

            if (_excelConnection.IsWorkbookStructureLocked)
            {
                DorriliaMessageBox.Show(null, UIStrings.MessageDlg_WorkbookStructureLocked);
                _log.Info("DuplicateConnectionAsync returning early: connection.IsWorkbookStructureLocked");
                return false;
            }

            if (_excelConnection.IsActiveSheetLocked)
            {
                DorriliaMessageBox.Show(null, UIStrings.MessageDlg_SheetLocked);
                _log.Info("DuplicateConnectionAsync returning early: connection.IsActiveSheetLocked");
                return false;
            }

            // The active sheet is read before the checks because CanUserContinue needs it to
            // compare against the active connection.
            var sheet = await _kernelFacade.SheetRepository.GetActiveSheet().ContinueOnCurrentThread();

            // Unlike pivot and filter, duplication also requires the active connection to belong
            // to the selected sheet.
            if (!CanUserContinue(sheet, ActiveConnection, DorriliaCheck.UserIsLoggedIn
                                                            | DorriliaCheck.ActiveConnection
                                                            | DorriliaCheck.ConnectionMatchesSelectedSheet))
            {
                _log.Info("DuplicateConnectionAsync returning early: User Cannot continue");
                return false;
            }

            // Any of these four results counts as declining, so closing the dialog without a
            // choice (None) aborts the same way as No. Only a result outside this list, such as
            // Yes, goes on.
            var clone = new[] { DorriliaDlgResult.None, DorriliaDlgResult.No, DorriliaDlgResult.Cancel, DorriliaDlgResult.Ignore };
            if (clone.Contains(DorriliaMessageBox.Show(null, UIStrings.MessageDlg_CloneConnectionTitle,
                UIStrings.MessageDlg_CloneConnectionConfirmation, MessageBoxButton.YesNo, true)))
            {
                _log.Info("DuplicateConnectionAsync returning early: User Declined");
                return false;
            }

            _log.LogAction(UserActions.DuplicateConnection, () =>
            {
                // The sheet's link is removed and its metadata reset to just the sheet id before
                // the data source dialog opens, so the sheet starts a new connection. Saving the
                // metadata writes the sheet's cached connection back too, on the UI scheduler, so
                // the link is removed through the same scheduler after it.
                PersistSheetMetaData(sheet, new SheetMetadata(sheet.ID, null, default, null));
                // The worksheet is disconnected only if the repository currently holds a connected
                // entry for this sheet id.
                if (_connectedWorksheetRepository.TryGetConnectedWorksheet(sheet.ID, out var worksheet))
                    _connectedWorksheetRepository.DisconnectWorksheet(worksheet);
                // A multi-sheet connection is taken out of its group and the remaining groups are
                // saved for the workbook. If the workbook is not known to the repository,
                // PersistConnectionGroups saves nothing and returns false, which is ignored here.
                if (ActiveConnection.IsMultiSheet)
                {
                    _connectionTracker.TryRemoveConnectionFromGroup(ActiveConnection);
                    PersistConnectionGroups(sheet.WorkbookName, GetGroups());
                }
                // ActiveConnection is still needed for the group and sheet removals, so it is
                // cleared only after both have run.
                _connectionTracker.TryRemoveConnectionFromSheet(ActiveConnection);
                ActiveConnection = null;
                // The stream receives the currently selected data source settings before the
                // dialog opens, so its subscribers see the saved choice even if the dialog is
                // cancelled.
                _dataSourceSettingStream.OnNext(_applicationSettingsRepository.LoadSettings().GetSelectedDataSourceSettings());
                ShowDataSources();
            });
            // The toolbar is shown once the logged action has run, whatever the data source dialog
            // returned.
            ShowToolbar = true;
            _log.Info("DuplicateConnectionAsync completed");
            return true;
        }

        /// <summary>
        /// Display the Data Sources dialog
        /// </summary>
        public void ShowDataSources()
        {
            // Settings are loaded fresh on every call, so the dialog reflects anything saved since
            // the last time it opened.
            IApplicationSettings settings = _applicationSettingsRepository.LoadSettings();
            // The environment is the one whose name matches the selected universal login
            // environment. If none matches it falls back to the first environment, or to null when
            // the list is empty.
            IEnvironmentSettings environment = settings.Environments.FirstOrDefault(e => e.Name == settings.SelectedUniversalLoginEnvironment)
                                               ?? settings.Environments.FirstOrDefault();
            // Both the selected data source and the full list go through the same factory, so the
            // dialog works on view models rather than on stored settings.
            DataSourcesViewModel vm = new DataSourcesViewModel(_messageQueue, DataSourceViewModelFactory.Create(settings.GetSelectedDataSourceSettings()),
                settings.DataSources.Select(DataSourceViewModelFactory.Create),
                settings.UseUniversalLogin,
                environment, settings.Environments, _kernelFacade.ProxyResolver, _dataSourceHelper, _frontdoorSettingsToggle.FeatureValue);
            DataSourcesView dataSourcesView = new DataSourcesView { DataContext = vm };

            dataSourcesView.ShowDialog();

            // Only a true dialog result applies changes. A false or null result leaves the streams
            // and the saved settings as they were.
            if (dataSourcesView.DialogResult == true)
            {
                // Without universal login the chosen data source is pushed; with it, the chosen
                // environment is pushed instead. Exactly one stream is notified, or none when
                // universal login is off and no data source is selected.
                if (vm.SelectedDataSource != null && !vm.UseUniversalLogin)
                {
                    _dataSourceSettingStream.OnNext(vm.SelectedDataSource);
                }

                if (vm.UseUniversalLogin)
                {
                    _environmentSettingsStream.OnNext(vm.SelectedUniversalLoginEnvironment);
                }

                // All four values are saved whichever stream was notified, so a later LoadSettings
                // call sees the dialog's full state.
                _applicationSettingsRepository.SaveDataSourceSettings(vm.SelectedDataSource, vm.DataSources,
                    vm.UseUniversalLogin, vm.SelectedUniversalLoginEnvironment);
            }
        }

        /// <summary>
        /// Auto link sheet to connection in the connection tracker
        /// </summary>
        /// <param name="sheetMetaData"></param>
        /// <param name="connection"></param>
        private void AddConnectionToSheet(ISheetMetadata sheetMetaData, DorriliaConnection connection)
        {
            //Add sheetMetadata <-> connection to multisheet tracker
            _connectionTracker.TryAdd(sheetMetaData, connection);
            // Only connections with a GroupId are appended to a group. An ungrouped connection is
            // linked to its sheet and nothing more.
            if (connection.GroupId.HasValue)
            {
                _connectionTracker.TryAppendConnectionToGroup(connection);
            }
        }

        /// <summary>
        /// Auto group connection with other existing connections in the connection tracker
        /// </summary>
        /// <param name="group"></param>
        /// <param name="groupConnections"></param>
        private void AddGroupToConnectionTracker(IMultiSheetGrouping group, IEnumerable<DorriliaConnection> groupConnections)
        {
            // Delegates to the tracker and ignores whether the group was added.
            _connectionTracker.TryAddGroup(group, groupConnections);
        }

        /// <summary>
        /// Returns a new list built from the tracker's group values, so later changes to the
        /// tracker's dictionary do not alter what the caller enumerates.
        /// </summary>
        public IEnumerable<IMultiSheetGrouping> GetGroups() 
        {
            return _connectionTracker.ConnectionGroups.Values.ToList();
        }

        /// <summary>
        /// Groups are saved only when the workbook name resolves to a connected workbook; otherwise
        /// nothing is written and false is returned.
        /// </summary>
        public bool PersistConnectionGroups(string workbookName, IEnumerable<IMultiSheetGrouping> groups)
        {
            if (_connectedWorkbooksRepository.TryGetConnectedWorkbook(workbookName, out var connectedWorkbook))
            {
                _connectedWorkbooksRepository.SaveWorkbookGroupedConnections(connectedWorkbook, groups);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Delegates the save to the worksheet repository by sheet id and returns true in every
        /// case.
        /// </summary>
        public bool PersistSheetMetaData(ISheet sheet, ISheetMetadata sheetMetaData)
        {
            _connectedWorksheetRepository.SaveWorksheetMetadata(sheet.ID, sheetMetaData);
            return true;
        }

        /// <summary>
        /// Starts the same refresh as the toolbar command: the active sheet's group when the
        /// connection is grouped, otherwise the active sheet alone.
        /// </summary>
        private void PageSelectorVM_OnRequestRefresh(object sender)
        {
            RefreshWorksheetAsync();
        }

        /// <summary>
        /// Attempts to run a given Task while handling sync-related exceptions if thrown
        /// </summary>
        /// <param name="syncTask">Task to try executing</param>
        /// <returns>True, if there was no error, otherwise False</returns>
        private async Task<bool> TrySyncTaskAsync(Task syncTask)
        {
            // The header follows the same ViewConnection rule as the other pivot dialogs and is
            // worked out before the task is awaited.
            var messageBoxHeader = ActiveConnection is ViewConnection ? UIStrings.ViewDlg_Title : UIStrings.PivotFilterDlg_Title;
            try
            {
                // Awaiting rethrows whatever the task threw. The five exception types below each
                // become a message box and a false result, and any other exception reaches the
                // caller.
                await syncTask;
            }
            catch (DuplicateMemberIDException ex)
            {
                DorriliaMessageBox.Show(null, messageBoxHeader, UIStrings.MessageDlg_DuplicateMemberIDError);
                _log.Error($"PivotAndFilterAsync returning false early: {ex.Message}");
                return false;
            }
            catch (DuplicateAxisInViewException ex)
            {
                DorriliaMessageBox.Show(null, messageBoxHeader, UIStrings.MessageDlg_DuplicateViewHeader);
                _log.Error($"PivotAndFilterAsync returning false early: {ex.Message}");
                return false;
            }
            catch (NoDimensionMembersAvailableException ex)
            {
                DorriliaMessageBox.Show(null, messageBoxHeader, UIStrings.ProgressMessage_PermissionDenied);
                _log.Error($"PivotAndFilterAsync returning false early: {ex.Message}");
                return false;
            }
            catch (NoDimensionAvailableException ex)
            {
                DorriliaMessageBox.Show(null, messageBoxHeader,UIStrings.MessageDlg_ModuleAccess_NotEnoughDimensions);
                _log.Error($"PivotAndFilterAsync returning false early: {ex.Message}");
                return false;
            }
            catch (NoAccessException ex)
            {
                // For NoAccessException the text comes from the exception itself, not from a fixed
                // UI string.
                DorriliaMessageBox.Show(null, messageBoxHeader, ex.Message);
                _log.Error($"PivotAndFilterAsync returning false early: {ex.Message}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Pivots the module to connect and filter the view dimensions
        /// </summary>
        /// <returns>true if completed, false if aborted</returns>
        public async Task<bool> PivotAndFilterAsync(bool syncConnectionWithQUATAVIO)
        {
            _log.SetContext(UserActions.PivotAndFilter);
            _log.Info("PivotAndFilterAsync started...");
            DorriliaConnection pivotedConnection;
            RefreshPivotProgressViewModel vm = null;
            View view;
            // The active-workbook scope and the wait cursor cover the whole method, including both
            // dialogs and the final write or refresh, and are disposed on every return path.
            using (await _excelConnection.WithActiveWorkbook())
            using (new WaitCursor())
            {
                if (_excelConnection.IsEditing)
                {
                    DorriliaMessageBox.Show(null, UIStrings.MessageDlg_StopCellEditing);
                    _log.Info("PivotAndFilterAsync returning false early: Connection.IsEditing");
                    return false;
                }

                if (_excelConnection.IsActiveSheetLocked)
                {
                    DorriliaMessageBox.Show(null, UIStrings.MessageDlg_SheetLocked);
                    _log.Info("PivotAndFilterAsync returning false early: Connection.IsActiveCheetLocked");
                    return false;
                }

                var sheet = await _kernelFacade.SheetRepository.GetActiveSheet().ContinueOnCurrentThread();

                // These flags add a check for unrefreshed view changes. Unlike duplication, they
                // do not require the connection to match the selected sheet.
                var flags = DorriliaCheck.UserIsLoggedIn | DorriliaCheck.ActiveConnection | DorriliaCheck.ViewHasUnrefreshedChanges;
                if (!CanUserContinue(sheet, ActiveConnection, flags))
                {
                    return false;
                }

                // When the permission or dimension check fails, the message is shown and the
                // active connection's dimension and member data is cleared, so no stale selections
                // carry into the next attempt.
                if (!UserHasPermissionAndModuleOK(sheet, ActiveConnection, DorriliaCheck2.UserHasPermission | DorriliaCheck2.DimensionMemberLimit, out var messageBoxHeader, out var messageBoxMessage))
                {
                    _log.Info($"PivotAndFilterAsync returning false early: {messageBoxMessage}");
                    DorriliaMessageBox.Show(null, messageBoxHeader, messageBoxMessage);
                    ActiveConnection.ClearDimensionAndMemberData(true);
                    return false;
                }

                var currentModuleTitle = ActiveConnection is ViewConnection ? UIStrings.ViewDlg_Title : UIStrings.PivotFilterDlg_Title;
                var rangeRepo = _kernelFacade.NamedRangeRepository;
                var cellRepo = _kernelFacade.CellRepository;
                var cellFactory = _kernelFacade.CellFactory;
                // Workbook settings are read once and shared by the pivot dialog and by
                // PerformWrite, so both use the same options.
                var settings = FetchDefaultOrSavedWorkbookSettings(sheet.WorkbookName);

                ImmutableVector startingCell;
                try
                {
                    // The starting cell is worked out from the connection's headers through named
                    // ranges. A missing named range ends the command with an error message that is
                    // formatted using the pivot filter title.
                    startingCell = await ConnectionHelper.DetermineStartingCellFromHeaders(ActiveConnection, sheet, _excelConnection, rangeRepo);
                }
                catch (NamedRangeNotFoundException ex)
                {
                    DorriliaMessageBox.Show(null, UIStrings.PivotFilterDlg_Title, string.Format(UIStrings.ProgressMessage_NamedRangeError, UIStrings.PivotFilterDlg_Title));
                    _log.Error($"PivotAndFilterAsync can not determine starting cell due to no named range: {ex.Message}");
                    return false;
                }
                // The action data is fetched on the thread pool, and view headers are synced at
                // the starting cell only when GetActionData reports true. The QUATAVIO flag is
                // passed through unchanged, and PerformRefresh calls this method with false.
                var syncTask = Task.Run(async () =>
                {
                    if (await GetActionData(ActiveConnection, currentModuleTitle, cellFactory, cellRepo, syncConnectionWithQUATAVIO))
                    {
                        await SyncViewHeaders(ActiveConnection, startingCell, cellRepo);
                    }
                });
                
                // Known sync failures have already been shown to the user by TrySyncTaskAsync, so
                // this just stops.
                if (!await TrySyncTaskAsync(syncTask)) return false;

                vm = null;
                view = null;
                // The dialog is built and shown through the current thread's dispatcher. A
                // named-range failure inside it produces a false result instead of an exception.
                var result = Dispatcher.CurrentDispatcher.Invoke(() =>
                {
                    try
                    {
                        // A ViewConnection gets its Rows, Columns and Pages axes appended by name
                        // before the dialog is built.
                        if (ActiveConnection is ViewConnection)
                        {
                            ((ViewConnection) ActiveConnection).AppendViewAxis("Rows");
                            ((ViewConnection) ActiveConnection).AppendViewAxis("Columns");
                            ((ViewConnection) ActiveConnection).AppendViewAxis("Pages");
                        }

                        //Set formatting from Connection Settings
                        var developerSettings = _applicationSettingsRepository.LoadDeveloperSettings();
                        var applicationSettings = _applicationSettingsRepository.LoadSettings(); // the environments as ShowDataSources saves them
                        var env = applicationSettings.Environments.FirstOrDefault(prop => prop.Name == applicationSettings.SelectedUniversalLoginEnvironment);
                        var changeLogGenerator = new ChangeLoggerFacade(_kernelFacade);
                        var viewOperationProvider = new ViewOperationProvider(_workspaceAccessProvider);
                        var connectionSheetTrackerViewModel = _connectionTracker.ConnectionSheetTrackerViewModel;
                        var connectionOperationProvider = new ConnectionOperationProvider(_windowTracker, _messageQueue, _kernelFacade, settings, developerSettings, env, _applicationSettingsRepository, viewOperationProvider);
                        // Every workbook setting is passed in by value, together with
                        // ValidateConnectionDataLimitsAsync as the callback the view model uses to
                        // check data limits.
                        vm = new RefreshPivotProgressViewModel(sheet, ActiveConnection, startingCell, true,
                            settings.UseDefaultModuleFilterSwitches, settings.GroupByCode,
                            settings.GroupByListName, settings.GroupByModuleName, settings.GroupByDimensionName, settings.SuppressZeroes,
                            settings.IgnoreDimensionOrder, settings.AscendingOrder, settings.EnableColorCoding,
                            settings.IdAndNameSelected, settings.TreatBlankSortCellsAsZero, settings.PushChangesToDorrilia,
                            settings.ClearCellBackground, settings.ValidateDisabledCells, settings.UseKeyColumnDataFormat, settings.AggregateDuplicates,
                            ValidateConnectionDataLimitsAsync, _kernelFacade, _excelConnection, _messageQueue, _connectedWorkbooksRepository, _connectedWorksheetRepository,
                            _workspaceAccessProvider, changeLogGenerator, _connectionTracker);
                        view = vm.View;
                        view.DataContext = vm;

                        // The progress flag is raised only while the embedded browser initializes.
                        // ShouldRefreshConnection is cleared before the dialog opens.
                        vm.ProgressViewModel.InProgress = true;
                        vm.InitializeWebBrowser(connectionSheetTrackerViewModel, applicationSettings.Environments, developerSettings);
                        vm.ProgressViewModel.InProgress = false;
                        vm.ShouldRefreshConnection = false;

                        return view.ShowDialog();
                    }
                    catch (NamedRangeNotFoundException ex)
                    {
                        DorriliaMessageBox.Show(null, UIStrings.PivotFilterDlg_Title, string.Format(UIStrings.ProgressMessage_NamedRangeError, UIStrings.PivotFilterDlg_Title));
                        _log.Error($"PivotAndFilterAsync can not determine starting cell due to no named range: {ex}");
                        return false;
                    }
                });
                // A cancelled dialog or a named-range failure disposes the view model and aborts.
                if (!result)
                {
                    _log.Info("PivotAndFilterAsync returning false early: !result");
                    vm.Dispose();
                    return false;
                }
                // The pivoted connection is taken from the view model before it is disposed,
                // because nothing after this point uses the view model.
                pivotedConnection = vm.Connection;
                vm.Dispose();

                // For a grouped multi-sheet connection, the user is asked only when a pivot is
                // required. Otherwise, or after a Yes, a PivotAndFilterMessage carrying the
                // changes is published and the method returns true without writing anything here.
                // The changes value is always assigned because CheckIfPivotIsRequired runs first
                // in the condition.
                if (pivotedConnection.IsMultiSheet && pivotedConnection.GroupId is {})
                {
                    if (pivotedConnection.CheckIfPivotIsRequired(out var changes)
                        && DorriliaMessageBox.Show(null, UIStrings.MessageDlg_PivotWarningTitle,
                            UIStrings.MessageDlg_PivotWarningMessage1, UIStrings.MessageDlg_PivotWarningMessage2,
                            MessageBoxButton.YesNo) == DorriliaDlgResult.No)
                    {
                        _log.Info("PivotAndFilterAsync Pivot Warning message, completed false");
                        return false;
                    }
                    // The context is set again before the logged publish so its entries are filed
                    // under PivotAndFilter.
                    _log.SetContext(UserActions.PivotAndFilter);
                    _log.LogAction(UserActions.PivotAndFilter, () => _messageQueue.Publish(new PivotAndFilterMessage(pivotedConnection, sheet, changes)));
                    return true;
                }

                // For a single sheet, a required pivot needs confirmation and then rewrites the
                // sheet. If no pivot is needed, control falls through to a sync-and-refresh
                // instead.
                if (pivotedConnection.CheckIfPivotIsRequired(out var srtChanges))
                {
                    if (DorriliaMessageBox.Show(null, UIStrings.MessageDlg_PivotWarningTitle, 
                        UIStrings.MessageDlg_PivotWarningMessage1,UIStrings.MessageDlg_PivotWarningMessage2, 
                        MessageBoxButton.YesNo) == DorriliaDlgResult.No)
                    {
                        _log.Info("PivotAndFilterAsync Pivot Warning message, completed false");
                        return false;
                    }

                    try
                    {
                        // The old metadata is looked up by the previous connection's Guid so the
                        // tab prefix and color carry over. The sheet id and current sheet name are
                        // taken from the sheet itself.
                        _connectionTracker.TryGetSheetMetaData(ActiveConnection.Guid, out var oldSheetMetaData);
                        //assign new pivotted connection to the sheet
                        _connectionTracker.AddOrUpdate(new SheetMetadata(sheet.ID, 
                            oldSheetMetaData.SheetTabPrefix, oldSheetMetaData.SheetTabColor, sheet.Name), pivotedConnection);
                        // ActiveConnection is switched to the pivoted connection before the write,
                        // so the write and anything it triggers see the new connection.
                        ActiveConnection = pivotedConnection;
                        return await PerformWrite(sheet, pivotedConnection, startingCell, settings, ProgressType.Pivot);
                    }
                    catch (NamedRangeNotFoundException ex)
                    {
                        _log.Error("PivotAndFilterAsync Errors, possibly Determining Starting Cell: " + ex.Message);
                        return false;
                    }
                }
                
                // When no pivot is needed, only the actions are synced and a refresh of this sheet
                // is started inside the logged action. The method returns true without waiting for
                // the refresh.
                _log.LogAction(UserActions.PivotAndFilter, () =>
                {
                    SyncActionsOnly(pivotedConnection);
                    //open Refresh Progress Dialog to allow for loading actions and process actions
                    RefreshWorksheetAsync(sheet);
                });
                return true;
            }
        }

        /// <summary>
        /// Builds a create-progress view model and shows it in a ProgressView. The predicate passed
        /// to ShowDialogKeepingToolbarInSync becomes true once the view model is no longer in
        /// progress.
        /// </summary>
        private async Task<bool> PerformWrite(ISheet sheet, DorriliaConnection connection, 
            ImmutableVector startingCell, IWorkbookSettings settings, ProgressType progressType)
        {
            var activeWorkbookName = _excelConnection.GetNameOfActiveWorkbook();

            var createVM = new CreateProgressViewModel(sheet, connection, startingCell, 
                progressType, settings, ValidateConnectionDataLimitsAsync, _limitsValueProvider.DimensionMemberLimit, _kernelFacade, _excelConnection,
                _messageQueue, _connectedWorkbooksRepository, _connectedWorksheetRepository);
            var startView = new ProgressView { DataContext = createVM };
            var result = ShowDialogKeepingToolbarInSync(startView, () => !createVM.InProgress);
            // Only a true dialog result counts as success; false or null both return false.
            return result.HasValue && result.Value;
        }

        /// <summary>
        /// Settings come from the active workbook's name at call time, not from the sheet argument.
        /// </summary>
        private async Task<bool> PerformRefresh(ISheet sheet, DorriliaConnection connection, 
            ProgressType progressType, List<ConnectionChange> changes = null, bool fromUi = true)
        {
            var activeWorkbookName = await _excelConnection.GetNameOfActiveWorkbookAsync();
            var settings = FetchDefaultOrSavedWorkbookSettings(activeWorkbookName);
            
            var refreshVM = new RefreshProgressViewModel(sheet, connection, progressType, settings, _kernelFacade, 
                _excelConnection, _messageQueue, ValidateConnectionDataLimitsAsync, _limitsValueProvider.DimensionMemberLimit, 
                _connectedWorkbooksRepository, _connectedWorksheetRepository, _workspaceAccessProvider, changes, _removeAutoFilterOnRefreshFeatureToggle){FromUi = fromUi};
            var refresh = new ProgressView { DataContext = refreshVM };

            bool? result = null;
            // With fromUi true, the refresh runs in a modal dialog. Otherwise Start is awaited and
            // the continuation sets the result to null, so a refresh started with fromUi false
            // returns false and never leads to pivot and filter.
            if (refreshVM.FromUi)
            {
                result = ShowDialogKeepingToolbarInSync(refresh, () => !refreshVM.InProgress);
            }
            else
            {
                await refreshVM.Start().ContinueWith(o => result = null);
            }

            // A true dialog result is required before the view model's request for pivot and
            // filter is honoured.
            if (result.HasValue && result.Value)
            {
                // A refresh can ask for a pivot and filter, which runs without resyncing with QUATAVIO.
                if (refreshVM.ShouldPerformPivotAndFilter)
                {
                    await PivotAndFilterAsync(false);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// If ConnectedWorkbook has connections with groupId, refresh group of sheets, else refresh active sheet
        /// </summary>
        /// <returns>True upon successful execution</returns>
        public async Task<bool> RefreshWorksheetAsync()
        {
            // Only the edit and lock guards run here; login and permission checks are left to the
            // refresh view models.
            _log.SetContext(UserActions.RefreshConnection);
            if (_excelConnection.IsEditing)
            {
                DorriliaMessageBox.Show(null, UIStrings.MessageDlg_StopCellEditing);
                return false;
            }

            if (_excelConnection.IsActiveSheetLocked)
            {
                DorriliaMessageBox.Show(null, UIStrings.MessageDlg_SheetLocked);
                return false;
            }

            // Any changes view open in the active window is hidden before the refresh, and only
            // when there is an active connection.
            if (ActiveConnection != null && _windowTracker.ActiveWindow.HasValue)
            {
                _messageQueue.Publish(new HideChangesViewMessage(_windowTracker.ActiveWindow.Value));
            }

            // A grouped connection refreshes every sheet linked to a connection in its group;
            // Item2 of the tracker's tuple is that connection list. RefreshWorksheets returns
            // nothing to await, so the method continues as soon as the refresh is started.
            if (ActiveConnection?.GroupId is {})
            {
                var sheets = await GetMultiSheetConnectionSheets(_connectionTracker.GetGroupedConnectionsByConnection(ActiveConnection).Item2).ContinueOnCurrentThread();
                RefreshWorksheets(sheets);
            }
            else
            {
                // The refresh is started inside the logged action, and its task is awaited so the
                // caller observes completion and failures of the refresh.
                Task refreshTask = null;
                _log.LogAction(UserActions.RefreshConnection, () => { refreshTask = Refresh(); });
                // refreshTask stays null if LogAction did not run the callback, and in that case
                // nothing is awaited.
                if (refreshTask != null)
                {
                    await refreshTask;
                }

                async Task Refresh()
                {
                    var activeSheet = await _kernelFacade.SheetRepository.GetActiveSheet();
                    await RefreshWorksheetAsync(activeSheet);
                }
            }

            // True is returned on both paths, once the group refresh has been started or the
            // single-sheet refresh has finished.
            _log.Info("RefreshWorksheet returned true");
            return true;
        }

        /// <summary>
        /// The group must not be empty, because First is called on it. Sheets are read one at a
        /// time in connection order, and a connection with no tracked sheet id is skipped, so the
        /// list can be shorter than the group.
        /// </summary>
        private async Task<List<ISheet>> GetMultiSheetConnectionSheets(IEnumerable<DorriliaConnection> groupConnections)
        {
            var sheets = new List<ISheet>();

            var mainConnection = groupConnections.First();
            foreach (var conn in groupConnections)
            {
                if (_connectionTracker.TryGetSheetId(conn.Guid, out var connSheetId))
                {
                    sheets.Add(await _kernelFacade.SheetRepository.Read(connSheetId));
                    
                }
            }
            return sheets;
        }        

        /// <summary>
        /// Runs the refresh with GUI for all the sheets in the current workbook operation
        /// </summary>
        /// <returns></returns>
        public async Task<bool> RefreshAllWorksheetsAsync()
        {
            // Only the edit guard and a login check run here, with no sheet or connection passed,
            // since the refresh covers every sheet rather than the active one.
            if (_excelConnection.IsEditing)
            {
                DorriliaMessageBox.Show(null, UIStrings.MessageDlg_StopCellEditing);
                return false;
            }

            if (!CanUserContinue(null, null, DorriliaCheck.UserIsLoggedIn))
            {
                return false;
            }

            if (ActiveConnection != null && _windowTracker.ActiveWindow.HasValue)
            {
                _messageQueue.Publish(new HideChangesViewMessage(_windowTracker.ActiveWindow.Value));
            }

            // The sheet list is read before RefreshWorksheets starts. CallOnValueChanged then runs
            // as soon as the refresh is started, not after it finishes.
            RefreshWorksheets(await _kernelFacade.SheetRepository.Read(true).ContinueOnCurrentThread());
            
            CallOnValueChanged();
            return true;
        }

        /// <summary>
        /// Refreshes the given sheets
        /// </summary>
        /// <param name="sheets"></param>
        public void RefreshWorksheets(IEnumerable<ISheet> sheets, bool showUi = true)
        {
            // A single RefreshWorkbookViewModel handles all the given sheets, using the active
            // workbook's settings. With showUi it runs in a modal dialog that keeps the toolbar in
            // sync; without it, Start is called and not waited on.
            _log.SetContext(UserActions.RefreshWorkbook);
            _log.LogAction(UserActions.RefreshWorkbook, async () =>
            {
                var activeWorkbookName = _excelConnection.GetNameOfActiveWorkbook();
                var settings = FetchDefaultOrSavedWorkbookSettings(activeWorkbookName);
                var vm = new RefreshWorkbookViewModel(_kernelFacade, _excelConnection, sheets, 
                    _connectionTracker, settings, _messageQueue, ValidateConnectionDataLimitsAsync, _limitsValueProvider.DimensionMemberLimit, 
                    _connectedWorkbooksRepository, _connectedWorksheetRepository, _workspaceAccessProvider, null, false, _removeAutoFilterOnRefreshFeatureToggle);
                var refresh = new RefreshWorkbookView { DataContext = vm };
                if (showUi)
                {
                    ShowDialogKeepingToolbarInSync(refresh, () => !vm.InProgress);
                }
                else
                {
                    vm.Start();
                }
            });
        }
#endregion
    }
}
