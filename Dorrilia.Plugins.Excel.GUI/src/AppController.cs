/*
 * Coordinates one Excel add-in session: the signed-in user, whether a workbook is open, the
 * task-pane toolbar and the active connection held by the connection tracker. Assigning a new
 * active connection triggers a blocking sync of that connection's dimension and member data. The
 * sync checks permissions, binds repositories fetched from the kernel facade to the connection,
 * and calls ConnectionHelper with the active workbook's settings. A batch async variant syncs a
 * list of connection ids and reports one overall result through a message on the message queue.
 * Data-limit validation measures the target grid and, for large grids on 32-bit hosts, waits on a
 * backup dialog whose answer also comes back through the queue.
 */
using Dorrilia.Authentication.Classes;
using Dorrilia.Core.WPF.UI;
using Dorrilia.Core.WPF.UI.Interfaces;
using Dorrilia.CoreLib;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.CoreLib.Maths2d;
using Installer.Helpers;
using Dorrilia.Integrations.Authentication.UI;
using Dorrilia.Integrations.Common.Extensions;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Settings.Models;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Exceptions;
using static Dorrilia.Integrations.Connection.Extensions;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Business.Exceptions;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Business.Repository;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.Models;
using Dorrilia.Spreadsheet.Excel;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Excel.Interfaces;
using Dorrilia.Spreadsheet.Interfaces;
using Dorrilia.Spreadsheet.Repository;
using ExcelDna.Integration;
using log4net;
using Ninject;
using Ninject.Syntax;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Security.Principal;
using System.DirectoryServices.AccountManagement;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Dorrilia.Integrations.Common.Enumerations;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Dorrilia.Plugins.Excel.GUI.Extensions;
using Dorrilia.Plugins.Excel.GUI.Factories;
using Dorrilia.Plugins.Excel.GUI.Factories.Ribbon;
using DynamicData;
using DynamicData.Binding;
using Microsoft.Toolkit.Wpf.UI.Controls;
using Newtonsoft.Json;
using ReactiveUI;
using Unit = System.Reactive.Unit;
using Application = System.Windows.Application;
using CancellationTokenSource = System.Threading.CancellationTokenSource;
using System.Windows.Controls;

namespace Dorrilia.Plugins.Excel.GUI
{
    public partial class AppController : ISessionManager, IDisposable
    {
        private readonly IExcelConnection _excelConnection;
        private readonly ExcelTaskPaneManager _excelToolbar;
        private readonly Dispatcher _uiDispatcher;
        private DispatcherTimer _toolbarSyncTimer;
        private Func<bool> _toolbarSyncWhen;
        private bool _toolbarSyncInProgress;
        /// <summary>
        /// Null means no signed-in user; HasUser and both sync methods test it before doing any
        /// work.
        /// </summary>
        private User _currentUser;
        /// <summary>
        /// Backing value for IsWorkbookAvailable; OnIsWorkbookAvailableChanged writes it and acts
        /// on each change.
        /// </summary>
        private bool _workbookAvailable;
        /// <summary>
        /// Last visibility requested through the ShowToolbar setter; the getter reads the pane's
        /// real visibility instead.
        /// </summary>
        private bool _showToolbar;

        private readonly IKernelFacade _kernelFacade;

        private BackgroundWorker _updateChecker;
        private readonly ISubject<User> _userStream;

        private readonly IReactiveMessageQueue _messageQueue;
        /// <summary>
        /// Owns the connection list and the sheet-tracker view model whose ActiveConnection is the
        /// one the ActiveConnection property reads and writes.
        /// </summary>
        private readonly IConnectionGroupTracker _connectionTracker;
        private readonly FrontdoorSettingsToggle _frontdoorSettingsToggle;
        private bool _isSending;
        private readonly IScheduler _mainThreadScheduler;
        private readonly IApplicationSettingsRepository _applicationSettingsRepository;
        private IWorkbookSettings _workBookSettings;
        /// <summary>
        /// Current data source; AddApplicationLogLines uses it to choose the logged auth type.
        /// </summary>
        private IDataSourceSettings _currentDataSource;
        private IEnvironmentSettings _currentEnvironmentSettings;
        private IApplicationSettings _currentSettings;
        private readonly ISubject<IDataSourceSettings> _dataSourceSettingStream;
        private readonly ISubject<IEnvironmentSettings> _environmentSettingsStream;
        private readonly IWindowTracker _windowTracker;
        private readonly IConnectedWorkbooksRepository _connectedWorkbooksRepository;
        private readonly IConnectedWorksheetRepository _connectedWorksheetRepository;
        private readonly IApplicationVersionController _applicationVersionController;
        private readonly IDorriliaEmailSender _emailSender;
        private readonly IWorksheetProxyRepository _worksheetProxyRepository;
        private readonly IUpdatesController _updatesController;
        private readonly IDataSourceHelper _dataSourceHelper;
        private readonly IRibbonMessageFactory _ribbonMessageFactory;
        private readonly IApplicationHostInformationProvider _applicationHostInformationProvider;
        private readonly IExcelStringProvider _excelStringProvider;
        private readonly IWebView2ConfigurationProvider _webView2ConfigurationProvider;
        private readonly ISsoViewFactory _ssoViewFactory;
        private readonly IWorkspaceAccessProvider _workspaceAccessProvider;
        private readonly IWorkbookTracker _workbookTracker;
        private readonly RemoveAutoFilterOnRefreshFeatureToggle _removeAutoFilterOnRefreshFeatureToggle;

        /// <summary>
        /// Returns a Base64 string of UTF-8 bytes, never plain text. The email of the first
        /// principal found by the current login name is tried against the domain, then the
        /// application directory, then the local machine.
        /// </summary>
        private string GetTenantEmail()
        {
            string returnedEmail = string.Empty;
            try
            {
                string userName = Environment.UserName;
                string currentDomain = Environment.UserDomainName;
                // The login name is looked up in the domain first; a lookup that cannot reach a
                // directory throws and lands in the catch below.
                UserPrincipal user2 = UserPrincipal.FindByIdentity(new PrincipalContext(ContextType.Domain), userName);
                
                if (user2 != null)
                {
                    // A principal with no email address gives a null string; Encoding.GetBytes
                    // throws on null, so that case also falls through to the catch and its
                    // fallback.
                    return Convert.ToBase64String(Encoding.UTF8.GetBytes(user2.EmailAddress));
                }
                else
                {
                    user2 = UserPrincipal.FindByIdentity(new PrincipalContext(ContextType.ApplicationDirectory), userName);
                    if (user2 != null)
                    {
                        return Convert.ToBase64String(Encoding.UTF8.GetBytes(user2.EmailAddress));
                    }
                    else
                    {
                        user2 = UserPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), userName);
                        if (user2 != null)
                        {
                            return Convert.ToBase64String(Encoding.UTF8.GetBytes(user2.EmailAddress));
                        }
                        else
                        {
                            returnedEmail = Convert.ToBase64String(Encoding.UTF8.GetBytes(Environment.UserDomainName + @"\" + Environment.UserName));
                        }
                    }
                }
            }
            catch
            {
                returnedEmail = Convert.ToBase64String(Encoding.UTF8.GetBytes(Environment.UserDomainName + @"\" + Environment.UserName));
            }
            return returnedEmail;
        }

        public bool HasUser => _currentUser != null;

        public bool IsWorkbookAvailable => _workbookAvailable;

        /// <summary>
        /// Applies a new workbook-availability value and reacts only to a real change. Going from
        /// true to false clears the sheet tracker and hides a visible toolbar; each change then
        /// raises the value-changed notification.
        /// </summary>
        private void OnIsWorkbookAvailableChanged(bool value)
        {
            // The early return stops repeated calls with the same value from clearing the tracker
            // or notifying again.
            if (_workbookAvailable == value)
            {
                return;
            }

            _workbookAvailable = value;
            // With no workbook there are no sheets to track, so the tracker's sheet data is
            // dropped.
            if (!_workbookAvailable)
            {
                _connectionTracker.ClearAvailableSheetTracker();
            }

            if (_excelToolbar.IsVisible && !_workbookAvailable)
            {
                _excelToolbar.Hide();
            }

            CallOnValueChanged();
        }

        public bool TryGetWindowId(string workBookName, out Guid windowId)
        {
            // A workbook may have several windows; the first handle known to the tracker is used.
            foreach (var workbookHandle in _excelConnection.GetWorkbookWindowsHandle(workBookName))
            {
                if (_windowTracker.TryGetWindowId(workbookHandle, out windowId))
                {
                    return true;
                }
            }
            // Guid.Empty comes back when the workbook has no windows or none of its handles is
            // known to the window tracker.
            windowId = Guid.Empty;
            return false;
        }

        /// <summary>
        /// Reads and writes straight through to the tracker's view model, so this property and the
        /// tracker always agree.
        /// </summary>
        public DorriliaConnection ActiveConnection
        {
            get => _connectionTracker.ConnectionSheetTrackerViewModel.ActiveConnection;
            set
            {
                // Reassigning the same connection is a no-op, which avoids a second sync and
                // notification.
                if (_connectionTracker.ConnectionSheetTrackerViewModel.ActiveConnection == value)
                {
                    return;
                }

                _connectionTracker.ConnectionSheetTrackerViewModel.ActiveConnection = value;
                if (ActiveConnection != null)
                {
                    // Connections whose Version is exactly "3.0" skip the sync here, but they
                    // still reach the toolbar update below.
                    if (ActiveConnection.Version != "3.0")
                    {
                        try
                        {
                            // Sync only if the connection has no dimensions yet. Page insertion is
                            // suppressed for a multi-sheet connection that is not
                            // group-synchronized: IsMultiSheet true with IsGroupSynchronized false
                            // passes true for ignorePagesInsertion.
                            SyncSheetWithQUATAVIO(true, ActiveConnection.IsMultiSheet && !ActiveConnection.IsGroupSynchronized);
                        }
                        catch (DuplicateMemberIDException x)
                        {
                            _log.Error("ActiveConnection setter caught an exception: " + x.Message);
                        }
                        catch (DuplicateAxisInViewException x)
                        {
                            _log.Error("ActiveConnection setter caught an exception: " + x.Message);
                        }
                        catch (Exception x)
                        {
                            // Every sync failure is logged and swallowed, so the new connection
                            // still reaches the toolbar and listeners are still notified.
                            _log.Error("ActiveConnection setter caught an exception: " + x.Message);
                        }
                    }
                }

                // The toolbar gets the tracker's value, which is null when the connection was
                // cleared.
                _excelToolbar.Connection = _connectionTracker.ConnectionSheetTrackerViewModel.ActiveConnection;
                CallOnValueChanged();
            }
        }


        public List<DorriliaConnection> GetAllWorkBookConnections()
        {
            List<DorriliaConnection> connections = null;
            // Returns null rather than an empty list when the tracker has no collection. Cast
            // throws if any element is not a DorriliaConnection.
            if (_connectionTracker.Connections != null)
            {
                connections = _connectionTracker.Connections.Cast<DorriliaConnection>().ToList();
            }
            return connections;
        }

        /// <summary>
        /// Syncs each listed connection in order and publishes one SyncConnectionsCompletedMessage
        /// at the end. Its flag is true only if every connection processed was synced or skipped
        /// without a caught sync exception.
        /// </summary>
        private async Task SyncConnectionsWithQUATAVIO(List<Guid> connectionIds, bool onlyPerformSyncIfNeeded = true, bool ignorePagesInsertion = false)
        {
            bool result = true;

            // With no user, a failed completion is still published, so anyone waiting on the
            // message gets an answer.
            if (_currentUser == null)
            {
                _log.Info("Left SyncSheetWithQUATAVIO prematurely. User is null or Connection issue");
                _messageQueue.Publish(new SyncConnectionsCompletedMessage(false));
                return;
            }

            // Repositories are fetched and bound per connection because each repository is tied to
            // the connection it was bound to.
            foreach (var connectionId in connectionIds)
            {
                var currentConnection = _connectionTracker.GetConnection(connectionId);
                var workspaceRepo = _kernelFacade.FetchWorkspaceRepository();
                var modelRepo = _kernelFacade.FetchModelRepository().BindTo(currentConnection);
                var moduleRepo = _kernelFacade.FetchModuleRepository().BindTo(currentConnection);
                var dimensionRepo = _kernelFacade.FetchDimensionRepository().BindTo(currentConnection);
                var dimensionMemberRepo = _kernelFacade.FetchDimensionMemberRepository().BindTo(currentConnection);
                var lineItemRepo = _kernelFacade.FetchLineItemRepository().BindTo(currentConnection);
                
                BoundViewRepository viewRepo = null;

                string errorTitle;
                string errorMessage;
                // The permission check uses the same combined access flag as the single-connection
                // sync.
                if (!UserHasPermissionAndModuleOK(null, currentConnection, DorriliaCheck2.Model_Credentials_GET_Files_GET_File_POST_Files_POST_File_Clusters_POST_Units_POST_Import_POST_Execute_GET_Execute_Task_GET_Module_Metadata_GET_PageView_GET_PageView_Task, out errorTitle, out errorMessage))
                {
                    currentConnection.ClearDimensionAndMemberData(true);
                    _log.Info($"Left SyncSheetWithQUATAVIO prematurely. User: {_currentUser.ID}. Message: {errorMessage}");
                    result = false;
                    // A permission failure clears that connection's data and stops the whole loop;
                    // connections after it in the list are not synced.
                    break;
                }

                // When only-if-needed is set, connections that already hold dimensions are skipped
                // and count as success.
                if (onlyPerformSyncIfNeeded && currentConnection.HasDimensions())
                {
                    _log.Info("Left SyncSheetWithQUATAVIO prematurely. Already have DimensionAndMemberData");
                    continue;
                }

                // A view repository exists only for view connections; other connections pass null
                // to the helper.
                if ((currentConnection as ViewConnection) != null)
                {
                    viewRepo = _kernelFacade.FetchViewRepository().BindTo((ViewConnection)currentConnection);
                }

                var syncConnectionPageTokenSource = new CancellationTokenSource();
                var workbookName = _excelConnection.GetNameOfActiveWorkbook();
                Exception exception = null;
                
                // Settings come from whichever workbook is active now, not from a workbook tied to
                // the connection id.
                var defaultWorkbookSettings = FetchDefaultOrSavedWorkbookSettings(workbookName);
                try
                {
                    // Page insertion needs both flags. InsertNewMembersOnRefresh true with
                    // ignorePagesInsertion true passes false, and with InsertNewMembersOnRefresh
                    // false both insert arguments are false.
                    await ConnectionHelper.SynchroniseConnectionWithQUATAVIO(currentConnection, workspaceRepo, modelRepo,
                        moduleRepo, dimensionRepo, dimensionMemberRepo, lineItemRepo, viewRepo,
                        defaultWorkbookSettings.InsertNewMembersOnRefresh,
                        defaultWorkbookSettings.InsertNewMembersOnRefresh && !ignorePagesInsertion,
                        syncConnectionPageTokenSource.Token);
                }
                catch (DuplicateMemberIDException x)
                {
                    exception = x;
                    _log.Error("Left SyncSheetWithQUATAVIO prematurely. Duplicate MemberID found " + x.Message);
                }
                catch (DuplicateAxisInViewException x)
                {
                    exception = x;
                    _log.Error("Left SyncSheetWithQUATAVIO prematurely. Duplicate Header found  " + x.Message);
                }
                catch (NoDimensionMembersAvailableException x)
                {
                    exception = x;
                    _log.Error("Left SyncSheetWithQUATAVIO prematurely. No Dimension Members found " + x.Message);
                }
                catch (NoDimensionAvailableException x)
                {
                    exception = x;
                    _log.Error("PivotAndFilterAsync returning false early: " + x.Message);
                }
                catch (NoAccessException x)
                {
                    exception = x;
                    _log.Error("PivotAndFilterAsync returning false early: " + x.Message);
                }
                // A caught sync exception marks the batch as failed, but the loop goes on with the
                // next connection. Exception types not listed above leave the method before the
                // completion message is published.
                if (exception != null)
                {
                    result = false;
                }
                exception = null;
            }

            _messageQueue.Publish(new SyncConnectionsCompletedMessage(result));
        }

        /// <summary>
        /// Blocking sync of the active connection. Permission failures and "already synced" cases
        /// return quietly; the caught sync exceptions are rethrown to the caller after the async
        /// work finishes.
        /// </summary>
        private void SyncSheetWithQUATAVIO(bool onlyPerformSyncIfNeeded = false, bool ignorePagesInsertion = false)
        {
            if (_currentUser == null || ActiveConnection == null)
            {
                _log.Info("Left SyncSheetWithQUATAVIO prematurely. User is null or Connection issue");
                return;
            }

            // The wait cursor covers the permission check and the whole sync, and is disposed even
            // when an exception is rethrown.
            using (new WaitCursor())
            {
                string errorTitle;
                string errorMessage;
                // On failure the connection's dimension and member data are cleared, so stale data
                // is not used without access.
                if (!UserHasPermissionAndModuleOK(null, ActiveConnection, DorriliaCheck2.Model_Credentials_GET_Files_GET_File_POST_Files_POST_File_Clusters_POST_Units_POST_Import_POST_Execute_GET_Execute_Task_GET_Module_Metadata_GET_PageView_GET_PageView_Task, out errorTitle, out errorMessage))
                {
                    ActiveConnection.ClearDimensionAndMemberData(true);
                    _log.Info($"Left SyncSheetWithQUATAVIO prematurely. User: {_currentUser.ID}. Message: {errorMessage}");
                    return;
                }

                // A connection that already has dimensions is left as it is only when the caller
                // asked for a sync-if-needed.
                if (onlyPerformSyncIfNeeded && ActiveConnection.HasDimensions())
                {
                    _log.Info("Left SyncSheetWithQUATAVIO prematurely. Already have DimensionAndMemberData");
                    return;
                }

                var workspaceRepo = _kernelFacade.FetchWorkspaceRepository();
                var modelRepo = _kernelFacade.FetchModelRepository().BindTo(ActiveConnection);
                var moduleRepo = _kernelFacade.FetchModuleRepository().BindTo(ActiveConnection);
                var dimensionRepo = _kernelFacade.FetchDimensionRepository().BindTo(_connectionTracker.ConnectionSheetTrackerViewModel.ActiveConnection);
                var dimensionMemberRepo = _kernelFacade.FetchDimensionMemberRepository().BindTo(_connectionTracker.ConnectionSheetTrackerViewModel.ActiveConnection);
                var lineItemRepo = _kernelFacade.FetchLineItemRepository().BindTo(_connectionTracker.ConnectionSheetTrackerViewModel.ActiveConnection);

                BoundViewRepository viewRepo = null;
                // The view repository is bound only when the active connection is a
                // ViewConnection.
                if (_connectionTracker.ConnectionSheetTrackerViewModel.ActiveConnection as ViewConnection != null)
                {
                    viewRepo = _kernelFacade.FetchViewRepository().BindTo((ViewConnection)_connectionTracker.ConnectionSheetTrackerViewModel.ActiveConnection);
                }
                var syncConnectionPageTokenSource = new CancellationTokenSource();
                var workbookName = _excelConnection.GetNameOfActiveWorkbook();
                Exception exception = null;

                // The async sync runs through ThreadResolver.AsyncToSync. The exception check
                // below relies on the delegate having completed before it runs.
                ThreadResolver.AsyncToSync(async () =>
                {
                    var defaultWorkbookSettings = FetchDefaultOrSavedWorkbookSettings(workbookName);
                    try
                    {
                        await ConnectionHelper.SynchroniseConnectionWithQUATAVIO(
                            _connectionTracker.ConnectionSheetTrackerViewModel.ActiveConnection,
                            workspaceRepo, modelRepo, moduleRepo,
                            dimensionRepo, dimensionMemberRepo, lineItemRepo,
                            viewRepo, defaultWorkbookSettings.InsertNewMembersOnRefresh,
                            defaultWorkbookSettings.InsertNewMembersOnRefresh && !ignorePagesInsertion,
                            syncConnectionPageTokenSource.Token);
                    }
                    catch (DuplicateMemberIDException x)
                    {
                        exception = x;

                        _log.Error("Left SyncSheetWithQUATAVIO prematurely. Duplicate MemberID found " + x.Message);
                    }
                    catch (DuplicateAxisInViewException x)
                    {
                        exception = x;
                        _log.Error("Left SyncSheetWithQUATAVIO prematurely. Duplicate Header found  " + x.Message);
                    }
                    catch (NoDimensionMembersAvailableException x)
                    {
                        exception = x;
                        _log.Error("Left SyncSheetWithQUATAVIO prematurely. No Dimension Members found " + x.Message);
                    }
                    catch (NoDimensionAvailableException x)
                    {
                        exception = x;
                        _log.Error("PivotAndFilterAsync returning false early: " + x.Message);
                    }
                    catch (NoAccessException x)
                    {
                        exception = x;
                        _log.Error("PivotAndFilterAsync returning false early: " + x.Message);
                    }
                });
                // The exception caught inside the delegate is captured in the closure and thrown
                // here on the calling thread.
                if (exception != null)
                {
                    throw exception;
                }
            }
        }

        /// <summary>
        /// Returns true when no dimension has more members than the configured limit. With limit
        /// 1000, counts 10 and 1000 pass, but 1001 fails. A null array counts as within limits.
        /// </summary>
        private bool CheckDimensionSizeLimits(DimensionInfo[] dimensions)
        {
            if (dimensions == null)
            {
                return true;
            }
            return !dimensions.Any(x => x.MemberCount > _limitsValueProvider.DimensionMemberLimit);
        }

        /// <summary>
        /// Returns true, or throws a limit exception. On a 32-bit host with a large grid it can
        /// block until the user answers a backup prompt, and a "do not continue" answer cancels the
        /// given token source instead of changing the result.
        /// </summary>
        private async Task<bool> ValidateConnectionDataLimitsAsync(IConnectionData connectionData,
            INamedRangeRepository rangeRepository, CancellationTokenSource cancellationTokenSource)
        {
            // With no limits provider, no check is made and the method reports success.
            if (_limitsValueProvider != null)
            {
                ImmutableVector targetPoint = await ConnectionHelper.DetermineStartingCellFromHeaders(
                    connectionData.Connection,
                    connectionData.Sheet, _excelConnection, rangeRepository);
                // The far edge of the grid is the start cell plus the header counts. Starting at X
                // 3 with 50 column headers gives 53, which is compared with MaxColumnCellLimit.
                long targetPointX = connectionData.Connection.ColumnHeadersCount + targetPoint.X;
                long targetPointY = connectionData.Connection.RowHeadersCount + targetPoint.Y;

                // The data cell count is rows times columns. 2000 row headers by 600 column
                // headers give 1,200,000 cells.
                long cellCount = connectionData.Connection.RowHeadersCount *
                                 connectionData.Connection.ColumnHeadersCount;
                // The checks run in order column, row, total cells, so only the first limit broken
                // is reported.
                if (targetPointX > _limitsValueProvider.MaxColumnCellLimit)
                {
                    throw new ColumnLimitExceededException();
                }

                if (targetPointY > _limitsValueProvider.MaxRowCellLimit)
                {
                    throw new RowLimitExceededException();
                }

                if (cellCount > _limitsValueProvider.DataCellLimit)
                {
                    throw new CellLimitExceededException();
                }

                // Above 1,000,000 cells on a 32-bit host, the user is asked to back up the
                // workbook first. The 1,200,000-cell example above takes this branch.
                if (cellCount > 1000000 && _applicationHostInformationProvider.GetBitness() == Bitness.x86)
                {
                    ManualResetEventSlim manualResetEvent = new ManualResetEventSlim(false);
                    var workbookProxy = _workbookTracker.GetCurrentWorkbookProxy();
                    var id = Guid.NewGuid();
                    _messageQueue.Publish(new ShowWorkbookBackupMessage(id,
                        workbookProxy,
                        string.Format(_excelStringProvider._32BitCellLimitWarning, _limitsValueProvider._32bitCellLimit),
                        _excelStringProvider.CellLimitBackupContinueMessage,
                        _excelStringProvider.CellLimitBackupFailedMessage));
                    // The variable is declared before the subscription so the handler can dispose
                    // its own subscription; the null-conditional covers a reply that arrives
                    // before the assignment finishes.
                    IDisposable closeDialogCallBackDisposable = null;
                    closeDialogCallBackDisposable = _messageQueue.MessageStream<ContinueWithTaskMessage>().Subscribe((m) =>
                    {
                        if (m.Guid != id)
                        {
                            return;
                        }

                        // Only the reply whose Guid matches this request ends the wait; after that
                        // the subscription is removed so it fires once.
                        closeDialogCallBackDisposable?.Dispose();

                        // Declining does not throw here; the caller learns of it through the
                        // cancelled token source.
                        if (!m.ShouldContinue)
                        {
                            cancellationTokenSource.Cancel();
                        }

                        manualResetEvent.Set();
                    });
                    // Blocks the calling thread until the matching ContinueWithTaskMessage sets
                    // the event.
                    manualResetEvent.Wait();
                }
            }

            // Success is always true at this point; limit failures leave the method earlier as
            // exceptions.
            return true;
        }

        /// <summary>
        /// The getter reports the pane's real visibility; the setter records the request, shows or
        /// hides the pane, and notifies.
        /// </summary>
        public bool ShowToolbar
        {
            get => _excelToolbar.IsVisible;
            set
            {
                // The guard compares with the pane's real state, so a request that matches it
                // changes nothing and sends no notification.
                if (_excelToolbar.IsVisible == value)
                {
                    return;
                }

                _showToolbar = value;
                if (_showToolbar)
                {
                    _excelToolbar.Show();
                }
                else
                {
                    _excelToolbar.Hide();
                }
                CallOnValueChanged();
            }
        }

        public static string VersionString => Version.ToString(4);

        /// <summary>
        /// The version is read from the assembly containing this code, not from the Excel host.
        /// </summary>
        public static Version Version => Assembly.GetExecutingAssembly().GetName().Version;

        /// <summary>
        /// Session ids are joined with ", "; no ids give an empty string.
        /// </summary>
        public string SessionIds => string.Join(", ", _sessionIds);

        /// <summary>
        /// Gives 0 when there is no Excel connection.
        /// </summary>
        public double ExcelVersion => _excelConnection?.ExcelVersion ?? 0;

        private void AddApplicationLogLines()
        {
            _log?.AddCustomMetrics("Excel Version", ExcelVersion.ToString());
            if (_currentDataSource != null)
            {
                // Only a value of true logs "SSO"; any other value logs "HTOKEN". The metric is
                // left out entirely when no data source is set.
                _log?.AddCustomMetrics("Auth Type",
                    _currentDataSource.IsSso == true ? "SSO" : "HTOKEN");
            }
            _log?.AddCustomMetrics("Addin Version", VersionString);
            _log?.AddCustomMetrics("User Id", UserID);
        }
    }
}
