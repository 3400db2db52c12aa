/*
 * Handles Excel workbook, window and sheet events for the controller, keeping the connection
 * tracker's available sheet ids, its registered connections and the ActiveConnection property in
 * step with what Excel shows, and runs the user login dialogs. InitialiseWorkbook registers a
 * newly opened workbook's connections under _lockObj after rejecting duplicates, then syncs any
 * view connection and sets ActiveConnection through _mainThreadScheduler. Sheet and workbook
 * handlers re-read the active sheet through the sheet repository and resolve its connection from
 * the tracker, while ApplyActiveConnection runs the change on _uiDispatcher. While a modal dialog
 * is open, a timer polls Excel's active sheet so the toolbar follows it. TryUserLogin chooses the
 * SSO or basic dialog, may retry once through SSO, and passes the user on to OnUserLogin.
 */
using BasicAuthViewModel = Dorrilia.Authentication.ViewModels.BasicAuthViewModel;
using IUserLoginViewModel = Dorrilia.Authentication.Interfaces.IUserLoginViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Threading;
using Dorrilia.Core.WPF.UI;
using Dorrilia.CoreLib.Threading;
using Dorrilia.CoreLib.Threading.Tasks;
using Dorrilia.Extensions.ProxyResolver;
using Dorrilia.Integrations.Authentication.UI.Messages;
using Dorrilia.Integrations.Common.Settings;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Exceptions;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Business.Exceptions;
using Dorrilia.Plugins.Business.Messages;
using Dorrilia.Plugins.Data;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Extensions;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.Modules;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.Views;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.Logging.ProcessMetrics;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;
using ExcelDna.Integration;
using log4net;
using Ninject.Extensions.Logging;
using ReactiveUI;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace Dorrilia.Plugins.Excel.GUI
{
    public partial class AppController : ISessionManager, IDisposable
    {
        /// <summary>
        /// Runs inside an active-workbook scope for its whole length, with screen updates off only
        /// while connections are registered. It returns early when the workbook is already open. On
        /// duplicate connection guids it shows a message instead of registering anything.
        /// </summary>
        public async Task InitialiseWorkbook(IConnectedWorkbook connectedWorkbook)
        {
            _log.SetContext(UserActions.Open);
            _log.Info("InitialiseWorkbook AppController, started...");

            using (await _excelConnection.WithActiveWorkbook())
            {
                // Read before registration, so the connection of the sheet that is active at open
                // time can be picked out by name below.
                var shtName = await _kernelFacade.SheetRepository.GetActiveSheetName();
                DorriliaConnection actConnection = null;
                var containedConnection = false;

                using (await _excelConnection.WithoutScreenUpdates())
                {
                    // The sheet ids go to the tracker before the lock is taken and before any
                    // connection is added.
                    _connectionTracker.SetAvailableSheetIds(connectedWorkbook.ConnectedSheets.Select(s => s.Id));

                    lock (_lockObj)
                    {
                        var hasDuplicateConnections = false;
                        var isDuplicateConnectedWorkbook = false;

                        // A lazy query, so it is enumerated again by each of the GroupBy and
                        // ToDictionary calls that follow.
                        var connections = connectedWorkbook.ConnectedSheets.SelectMany(s => s.Connections.Select(c => c));
                        // This check must come first, because ToDictionary below throws on a
                        // repeated key. Example: two sheets that both carry guid G give a group of
                        // count 2, so the result is true and the dictionaries are never built.
                        hasDuplicateConnections = connections.GroupBy(x => x.Guid).Any(g => g.Count() > 1);
                        if (!hasDuplicateConnections)
                        {
                            var currentWorkbook = connections.ToDictionary(x => x.Guid);
                            var currentConnections = _connectionTracker.Connections.ToDictionary(x => x.Guid);
                            // Second duplicate case: a guid in this workbook that the tracker
                            // already holds, for example from another open workbook.
                            hasDuplicateConnections = currentWorkbook.Where(t => currentConnections.ContainsKey(t.Key)).Select(x => x.Value).Any();

                            // Sheet ids must be unique within the workbook, since ToDictionary
                            // throws on a repeated id.
                            var tryOpenSheedIds = connectedWorkbook.ConnectedSheets.ToDictionary(k => k.Id, v => v.SheetMetaData.SheetName);
                            // The workbook counts as already open only when a tracked sheet has
                            // both the same id and the same name. Example: tracked (5, "Plan")
                            // against incoming (5, "Plan") matches, but (5, "Plan") against (5,
                            // "Budget") does not.
                            isDuplicateConnectedWorkbook = _connectionTracker.TryGetAllSheetMetaData().Any(s => tryOpenSheedIds.TryGetValue(s.SheetId, out var name) && s.SheetName == name);
                        }

                        // This return happens before the sheet-activated handler is detached, so
                        // nothing needs re-attaching. ShowToolbar, ActiveConnection and the loaded
                        // message are all left untouched.
                        if (isDuplicateConnectedWorkbook)
                        {
                            //The Reason for only doing this was to save on unnecessary processing however throwing an exception around the file open is not great for user experience
                            return;
                        }

                        // The sheet-activated handler is detached while connections are registered
                        // so that no sheet switch reads a half-filled tracker; every path below
                        // attaches it again.
                        _excelConnection.OnSheetActivated -= ExcelApp_OnActiveSheetChanged;
                        if (hasDuplicateConnections)
                        {
                            // The clearing of ActiveConnection and the message box are handed to
                            // _mainThreadScheduler instead of running here inside the lock.
                            Scheduler.Schedule(_mainThreadScheduler, () =>
                            {
                                ActiveConnection = null;
                                DorriliaMessageBox.Show(owner: null, caption: UIStrings.MessageDlg_DuplicateConnections);
                            });
                            _excelConnection.OnSheetActivated += ExcelApp_OnActiveSheetChanged;
                            return;
                        }

                        // Groups are registered with an empty connection set before any sheet
                        // connection is added.
                        if (connectedWorkbook.GroupedConnections != null)
                        {
                            foreach (var connGroup in connectedWorkbook.GroupedConnections)
                            {
                                AddGroupToConnectionTracker(connGroup, Enumerable.Empty<DorriliaConnection>());
                            }
                        }

                        foreach (var sheet in connectedWorkbook.ConnectedSheets)
                        {
                            // Only the first connection of each sheet is used, and only when it is
                            // a DorriliaConnection; sheets without one are skipped.
                            if (!(sheet.Connections.FirstOrDefault() is DorriliaConnection dorriliaConnection))
                            {
                                continue;
                            }

                            AddConnectionToSheet(sheet.SheetMetaData, dorriliaConnection);
                            // Set once any sheet has contributed a connection. It later drives
                            // ShowToolbar, so a workbook with no usable connection hides the
                            // toolbar.
                            containedConnection = true;

                            // When no sheet name matches the active sheet, actConnection stays
                            // null and ActiveConnection is cleared further down.
                            if (sheet.SheetMetaData.Name == shtName)
                            {
                                actConnection = dorriliaConnection;
                            }
                        }

                        _excelConnection.OnSheetActivated += ExcelApp_OnActiveSheetChanged;
                    }
                }


                // Runs after the lock is released and screen updates are restored.
                Scheduler.Schedule(_mainThreadScheduler, () =>
                {
                    ShowToolbar = containedConnection;
                });

                var activeSheet = await _kernelFacade.SheetRepository.GetActiveSheet();

                // ContinueWith runs whether the sync succeeded or faulted. ActiveConnection is
                // therefore set even after a failed sync, and the await here completes without
                // rethrowing the sync's exception. The await does not wait for the scheduled
                // action itself.
                await SyncViewConnectionWithSheet(activeSheet, actConnection).ContinueWith(o =>
                {
                    Scheduler.Schedule(_mainThreadScheduler, () =>
                    {
                        ActiveConnection = actConnection;

                        // The loaded message is published from a pool task after ActiveConnection
                        // is assigned, so subscribers do not run on the scheduler's thread.
                        Task.Run(() =>
                        {
                            _messageQueue.Publish(new OnWorkbookLoadedMessage());
                        });
                    });
                });

                _log.Info("InitialiseWorkbook AppController, completed");
            }
        }

        /// <summary>
        /// Acts only when Excel reports no open workbooks, and then drops all tracked connections.
        /// A window switch that leaves workbooks open changes nothing.
        /// </summary>
        private async void ExcelApp_OnWindowActivated(object sender, string workbookName)
        {
            if (_excelConnection == null)
            {
                return;
            }

            if (_excelConnection.GetWorkbooks().Any() == false)
            {
                ActiveConnection = null;
                _connectionTracker.Clear();
            }
        }

        public async void ExcelApp_OnWorkbookClosed(object sender, string workbookName)
        {
            _log.Info($"{nameof(ExcelApp_OnWorkbookClosed)}");
            try
            {
                //Remember the workbook name so that a re-opened closed workbook can be detected
                supposedlyClosedWorkbooks.Add(workbookName);
            }
            catch (Exception ex)
            {
                _log.Error($"OnWorkbookClosed unexpected error: {ex.Message}");
            }
        }

        /// <summary>
        /// Any failure is logged by its message and not rethrown, so the event source never sees
        /// it.
        /// </summary>
        private void ExcelApp_OnAllWorkbooksClosed(object sender, string workbook)
        {
            _log.Info("AllWorkbooksClosed");
            try
            {
                ActiveConnection = null;
                _connectionTracker.Clear();
            }
            catch (Exception ex)
            {
                _log.Error($"AllWorkbooksClosed unexpected error: {ex.Message}");
            }
        }

        /// <summary>
        /// Saved settings win. A known workbook without saved settings gets the current defaults
        /// stored on its record, and those defaults are returned. An unknown name returns the
        /// defaults and saves nothing.
        /// </summary>
        private IWorkbookSettings FetchDefaultOrSavedWorkbookSettings(string workbookName)
        {
            if (_connectedWorkbooksRepository.TryGetConnectedWorkbook(workbookName, out var wb))
            {
                if (wb.WorkbookSettings != null)
                {
                    return wb.WorkbookSettings;
                }
                // Update the saved workbook settings:
                _connectedWorkbooksRepository.SaveWorkbookSettings(wb, _currentSettings.WorkbookSettings);
            }

            // Default settings will be used
            return _currentSettings.WorkbookSettings;
        }

        private async void ExcelApp_OnWorkbookActivated(object sender, string workbookName)
        {
            // The closed-workbook check runs before anything is read from the newly active
            // workbook.
            await CheckIfWorkbookWasClosed().ContinueOnCurrentThread();

            var activeSheet = await _kernelFacade.SheetRepository.GetActiveSheet().ContinueOnCurrentThread();
            var sheetIds = await _excelConnection.GetSheets();
            // The sheet ids are refreshed before the lookup, so the tracker resolves the
            // connection against the sheets that exist now.
            _connectionTracker.SetAvailableSheetIds(sheetIds.Select(s => s.sheetId));
            ActiveConnection = GetConnection(activeSheet);
        }

        private DorriliaConnection GetConnection(ISheet sheet)
        {
            // A null sheet gives a null connection without touching the tracker. Otherwise the
            // lookup is by the sheet's numeric ID.
            return sheet != null ? _connectionTracker.GetConnection(sheet.ID) : null;
        }

        private static async Task HandleExceptions<T>(Task<T> task)
        {
            // The continuation is awaited instead of the task, so the original exception is never
            // rethrown to the caller. Logging happens only when the AggregateException holds
            // exactly one inner exception; with two or more, nothing is logged.
            await task.ContinueWith(o =>
            {
                if (o.Exception != null && o.Exception.InnerExceptions.Count == 1)
                {
                    HandleExceptions(o.Exception.InnerExceptions);
                }
            });
        }

        private static void HandleExceptions(IEnumerable<Exception> exceptions)
        {
            // Every branch only logs and continues, so nothing is rethrown. Example: a
            // TimeoutException with message "m" is logged as "HandleExceptions()TimeoutException:
            // m".
            foreach (var error in exceptions)
            {
                switch (error)
                {
                    case TimeoutException e:
                        _log.Error($"HandleExceptions()" + nameof(TimeoutException) + $": {e.Message}");
                        continue;

                    case WebException e:
                        _log.Error($"HandleExceptions()" + nameof(WebException) + $": {e.Message}");
                        continue;
                    default:
                        _log.Error($"HandleExceptions()" + nameof(Exception) + $": {error.Message}");
                        continue;
                }
            }
        }

        private async void ExcelApp_OnActiveSheetChanged(object sender, string sheetName)
        {
            var sht = await _kernelFacade.SheetRepository.GetActiveSheet().ContinueOnCurrentThread();
            var connection = GetConnection(sht);

            // The view sync and the sheet-id refresh are skipped while screen updates are off.
            // NamedRangeNotFoundException is the only exception caught here; any other one passes
            // out of the handler.
            if (_excelConnection.IsApplicationScreenUpdatesEnabled)
            {
                try
                {
                    await SyncViewConnectionWithSheet(sht, connection);

                    var sheetIds = await _excelConnection.GetSheets();
                    _connectionTracker.SetAvailableSheetIds(sheetIds.Select(s => s.sheetId));
                }
                catch (NamedRangeNotFoundException ex)
                {
                    _log.Error($"{nameof(ExcelApp_OnActiveSheetChanged)} navigated to sheet without named range: {ex.Message}");
                }
            }

            // Runs even when the sync was skipped. The connection is looked up again after the
            // awaits, and the message below uses a third lookup made after ApplyActiveConnection
            // has run.
            ApplyActiveConnection(GetConnection(sht), sht?.ID);
            // The changes panel follows the active sheet (ChangesViewModelController hides it on a read-only one).
            var active = GetConnection(sht);
            // Each field of the message is null when there is no active sheet or the sheet has no
            // connection.
            _messageQueue.Publish(new Messages.BaseClasses.OnSheetChangedMessage(sht?.ID, active?.Guid, active?.GroupId));
        }

        private Nullable<bool> ShowDialogKeepingToolbarInSync(Window dialog, Func<bool> refreshFinished)
        {
            // The timer is created once and reused for every dialog; only the predicate in
            // _toolbarSyncWhen is replaced per call. It ticks every 250 ms at Background priority
            // on _uiDispatcher, and ShowDialog's nested dispatcher loop keeps those ticks running
            // while the dialog is modal.
            if (_toolbarSyncTimer == null)
            {
                _toolbarSyncTimer = new DispatcherTimer(DispatcherPriority.Background, _uiDispatcher)
                {
                    Interval = TimeSpan.FromMilliseconds(250)
                };
                _toolbarSyncTimer.Tick += (sender, e) =>
                {
                    // A null predicate means the toolbar syncs on every tick. Otherwise it syncs
                    // only once refreshFinished returns true.
                    if (_toolbarSyncWhen == null || _toolbarSyncWhen())
                    {
                        SyncToolbarWithActiveSheet();
                    }
                };
            }

            _toolbarSyncWhen = refreshFinished;
            _toolbarSyncTimer.Start();
            try
            {
                return dialog.ShowDialog();
            }
            finally
            {
                _toolbarSyncTimer.Stop();
                SyncToolbarWithActiveSheet();
            }
        }

        private void SyncToolbarWithActiveSheet()
        {
            // Skips reentry, missing dependencies, and periods when screen updates are off, so a
            // tick never races a bulk operation.
            if (_toolbarSyncInProgress
                || _connectionTracker == null
                || _excelConnection == null
                || !_excelConnection.IsApplicationScreenUpdatesEnabled)
            {
                return;
            }

            string sheetName;
            try
            {
                // Reads Excel's active sheet through late binding. A missing sheet gives null
                // through ?., and a Name that is not a string also gives null through as.
                sheetName = ((dynamic)ExcelDnaUtil.Application).ActiveSheet?.Name as string;
            }
            catch (Exception ex)
            {
                // COM failures, for example while Excel is busy, are logged at Info level and the
                // tick is skipped.
                _log.Info($"SyncToolbarWithActiveSheet skipped: {ex.Message}");
                return;
            }

            if (string.IsNullOrEmpty(sheetName))
            {
                return;
            }

            // The match is case-insensitive and the first match wins, so "Sheet1" matches tracked
            // "SHEET1".
            var sheetMetadata = _connectionTracker
                .TryGetAllSheetMetaData()
                .FirstOrDefault(m => string.Equals(m.SheetName, sheetName, StringComparison.OrdinalIgnoreCase));
            var connection = sheetMetadata == null
                ? null
                : _connectionTracker.GetConnection(sheetMetadata.SheetId);

            // Comparing references means a tick with no change does nothing.
            if (ReferenceEquals(ActiveConnection, connection))
            {
                return;
            }

            // The flag makes any tick that fires while the connection is being applied return at
            // the first guard. The finally clause resets it even when applying throws.
            _toolbarSyncInProgress = true;
            try
            {
                ApplyActiveConnection(connection, sheetMetadata?.SheetId);
            }
            finally
            {
                _toolbarSyncInProgress = false;
            }
        }

        /// <summary>
        /// Applies an ActiveConnection state change on the UI thread synchronously.
        /// </summary>
        private void ApplyActiveConnection(DorriliaConnection connection, long? sheetId)
        {
            // A local function, so the same steps run either inline or through Invoke. A null
            // sheetId clears or sets the connection without changing the tracker's active sheet.
            void apply()
            {
                ActiveConnection = connection;
                if (sheetId.HasValue)
                {
                    _connectionTracker.TrySetActiveSheet(sheetId.Value);
                }
            }

            // On the UI thread it runs inline. From any other thread, Invoke blocks the caller
            // until the change is done, which keeps the update synchronous.
            if (_uiDispatcher.CheckAccess())
            {
                apply();
            }
            else
            {
                _uiDispatcher.Invoke(apply);
            }
        }

        private async Task SyncViewConnectionWithSheet(ISheet sheet, DorriliaConnection connection)
        {
            // Only a ViewConnection on a non-null sheet is synced; every other case returns an
            // already completed task.
            if (sheet == null)
            {
                return;
            }

            if (!(connection is ViewConnection))
            {
                return;
            }

            // The repositories are read into locals before the pool task starts, so the task uses
            // these instances.
            var rangeRepo = _kernelFacade.NamedRangeRepository;
            var cellRepo = _kernelFacade.CellRepository;
            var cellFactory = _kernelFacade.CellFactory;

            var task = Task.Run(async () =>
            {
                await ConnectionHelper.SyncConnectionWithSheet(rangeRepo, cellRepo, cellFactory, connection, sheet);
            });

            await TrySyncTaskAsync(task);
        }

        private void ExcelApp_OnActiveSheetDeactivated(object sender, string sheetName)
        {
            // Clears only when a connection is set. The null id leaves the tracker's active sheet
            // unchanged.
            if (ActiveConnection == null)
            {
                return;
            }

            ApplyActiveConnection(null, null);
        }

        private async void ExcelApp_OnSheetDeleted(object sender, string sheetName)
        {
            // Ids are refreshed first, so the deleted sheet's id is gone before the active sheet's
            // connection is resolved.
            var sheetIds = await _excelConnection.GetSheets();
            _connectionTracker.SetAvailableSheetIds(sheetIds.Select(s => s.sheetId));
            var activeSheet = await _kernelFacade.SheetRepository.GetActiveSheet().ContinueOnCurrentThread();
            ActiveConnection = GetConnection(activeSheet);
        }

        private async void ExcelApp_OnSheetChange(object sender, string sheetName)
        {
            _ = ActiveConnection;
        }

        private void ExcelToolbar_OnTaskpaneVisiblityChanged(bool isVisible)
        {
            // Assigned to the backing field, bypassing the ShowToolbar setter, and then the
            // refresh messages are published.
            _showToolbar = isVisible;
            CallOnValueChanged();
        }

        private void ExcelToolbar_RefreshedClickedEvent(object sender)
        {
            // The refresh is started and not awaited, so the handler returns before the refresh
            // completes.
            RefreshWorksheetAsync();
        }

        private void CallOnValueChanged()
        {
            // The token refresh is published first, then the ribbon refresh.
            _messageQueue.Publish<RefreshTokenMessage>(new RefreshTokenMessage());
            _messageQueue.Publish<RefreshRibbonMessage>(new RefreshRibbonMessage());
        }


        private string UserID
        {
            get
            {
                // Returns the literal "Not Set" when there is no user; otherwise the user's ID as
                // text.
                if (!HasUser)
                {
                    return "Not Set";
                }

                return _currentUser.ID.ToString();
            }
        }

        public int ConnectionCount => _connectionTracker.ConnectionSheetTrackerViewModel.ConnectionCount;

        /// <summary>
        /// This method attempts Basic and SSO login
        /// </summary>
        /// <returns></returns>
        public bool TryUserLogin()
        {
            // With no data source chosen but environment settings present, login is handed off by
            // message and false is returned at once. In that case no dialog opens and no log
            // context is set.
            if (_currentDataSource == null && _currentEnvironmentSettings != null)
            {
                var envMessage = new TryUniversalLoginMessage(null, _currentEnvironmentSettings);
                _messageQueue.Publish(envMessage);

                return false;
            }

            _log.SetContext(UserActions.Login);

            _log.Info($"{nameof(TryUserLogin)} started...");

            // Subscribers get the data source before the dialog opens, so they see it even when
            // login is cancelled.
            _dataSourceSettingStream.OnNext(_currentDataSource);

            using (new WaitCursor())
            {
                // An old-version install only triggers a warning; login continues after OK.
                if (_excelConnection.IsVersion_3_0_Installed(out _))
                {
                    DorriliaMessageBox.Show(null, UIStrings.MessageDlg_DorriliaTitle, UIStrings.MessageDlg_OldVersionInstalled_3_0a, UIStrings.MessageDlg_OldVersionInstalled_3_0b, MessageBoxButton.OK);
                }

                Cursor.Current = Cursors.WaitCursor;

                bool? result = null;
                IUserLoginViewModel userViewModel = null;

                // IsSso picks the dialog. The SSO dialog comes from the factory, while the basic
                // view is built here, and a failure to build it is treated like a cancel.
                if (_currentDataSource.IsSso)
                {
                    _log.Info($"{nameof(TryUserLogin)} Is SSO");
                    userViewModel = new SsoAuthViewModel(_kernelFacade.AuthenticationSsoRepository, _kernelFacade.UserRepository, _kernelFacade.FetchWorkspaceRepository(), _currentDataSource, new LoggingFactory<SsoAuthViewModel>(), _workspaceAccessProvider);
                    result = _ssoViewFactory.CreateAndShowDialog((SsoAuthViewModel)userViewModel);
                }
                else
                {
                    _log.Info($"{nameof(TryUserLogin)} Is Basic");
                    userViewModel = new BasicAuthViewModel(_kernelFacade.AuthenticationBasicRepository, _kernelFacade.UserRepository, _kernelFacade.FetchWorkspaceRepository(), _currentDataSource, _limitsValueProvider, _applicationSettingsRepository, _dataSourceHelper, _workspaceAccessProvider);
                    try
                    {
                        var loginView = new LoginView { DataContext = userViewModel };
                        result = loginView.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        _log.Error($"{nameof(TryUserLogin)} failed to Initialise View - {ex.Message}");
                        result = false;
                    }
                }

                // A dialog closed without a result (null) and an explicit false are both failures,
                // and both disable the toolbar.
                if (result == null || !(bool)result)
                {
                    _excelToolbar.IsEnabled = false;

                    if (userViewModel is BasicAuthViewModel bVM)
                    {
                        // The basic dialog can ask to switch to single sign-on; this retries once
                        // with IsSso set, then restores the flag so the saved source stays on
                        // basic login. The retry's outcome is returned.
                        if (bVM.LogInViaSSO)
                        {
                            // The retry takes the SSO branch, so its view model is not a
                            // BasicAuthViewModel and the recursion stops after one level. The
                            // retry also publishes the data source again when it starts.
                            _currentDataSource.IsSso = true;
                            _dataSourceSettingStream.OnNext(_currentDataSource);
                            var ssoResult = TryUserLogin();
                            _currentDataSource.IsSso = false;
                            return ssoResult;
                        }
                    }

                    _log.Info($"{nameof(TryUserLogin)} returning false, !Dialog.Value");
                    return false;
                }

                // On success, OnUserLogin decides the return value.
                return OnUserLogin(userViewModel.User);
            }

        }

        private bool OnUserLogin(User user)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                var activeWorkbooks = _excelConnection.GetWorkbooks().Any();

                // The user is pushed to the stream before the null check, so subscribers also
                // receive a null user.
                _userStream.OnNext(user);
                if (user == null)
                {
                    _log.Error($"{nameof(TryUserLogin)} User == null");
                    return false;
                }

                //There is no connection (no sheet has connection set)
                bool noConnection = _connectionTracker.ConnectionSheetTrackerViewModel.ActiveConnection == null;
                // A null active connection also makes this true, but noConnection blocks the sync
                // in that case. Example: Version "3.0" gives false and no sync; any other version
                // with a connection present syncs.
                bool nonPlanningConnection = _connectionTracker.ConnectionSheetTrackerViewModel.ActiveConnection?.Version != "3.0";

                if (noConnection == false && nonPlanningConnection)
                {
                    try
                    {
                        // The second argument is true only for a multi-sheet connection that is
                        // not group-synchronized. The two duplicate exceptions are logged and
                        // swallowed, so login still returns true.
                        SyncSheetWithQUATAVIO(true, ActiveConnection.IsMultiSheet && !ActiveConnection.IsGroupSynchronized);
                    }
                    catch (DuplicateMemberIDException ex)
                    {
                        _log.Error($"{nameof(TryUserLogin)} caught an exception: {ex.Message}");
                    }
                    catch (DuplicateAxisInViewException ex)
                    {
                        _log.Error($"{nameof(TryUserLogin)} caught an exception: {ex.Message}");
                    }
                }

                CallOnValueChanged();

                return true;
            }
            finally
            {
                // Runs on every path, including a null user. It starts the update check with this
                // method's name "OnUserLogin" and the current dispatcher, then restores the
                // cursor.
                _updateChecker.RunWorkerAsync(Tuple.Create(MethodBase.GetCurrentMethod().Name, "", Dispatcher.CurrentDispatcher));
                Cursor.Current = Cursors.Default;
            }
        }
    }
}
