/*
 * Sets up the add-in's central controller: the constructor checks that it runs on an STA thread,
 * captures that thread's dispatcher, stores its collaborators and subscribes to Excel events, the
 * user stream, the data-source and environment settings streams and many message-queue streams.
 * Most message handlers are marshalled onto the main-thread scheduler, but the update-check,
 * remap-connections and version-check streams are not. A settings change moves the kernel to
 * another server and signs a signed-in user out and back in. The constructor also starts a
 * background update check, and helper methods handle user changes, support email and finding the
 * sheets that belong to given connection ids.
 */
using Dorrilia.Core.WPF.UI.Interfaces;
using Dorrilia.CoreLib.Interfaces;
using Installer.Helpers;
using Dorrilia.Integrations.Authentication.UI;
using Dorrilia.Integrations.Authentication.UI.Messages;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Messages;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.UI.Messages;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Dorrilia.Plugins.Excel.GUI.Factories;
using Dorrilia.Plugins.Excel.GUI.Factories.Ribbon;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.Models;
using Dorrilia.Plugins.Excel.GUI.UserControls;
using Dorrilia.Plugins.Excel.GUI.Views;
using Dorrilia.Spreadsheet.Excel;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Excel.Interfaces;
using Dorrilia.Spreadsheet.Interfaces;
using Dorrilia.Spreadsheet.Messages;
using Dorrilia.Spreadsheet.Sheet;
using ExcelDna.Integration;
using Ninject;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using ConnectionType = Dorrilia.Plugins.Excel.GUI.Messages.ConnectionType;

namespace Dorrilia.Plugins.Excel.GUI
{
    public partial class AppController : ISessionManager, IDisposable
    {
        private readonly HashSet<string> _sessionIds = new HashSet<string>();

        private readonly LimitsValueProvider _limitsValueProvider = new LimitsValueProvider();
        private HashSet<string> supposedlyClosedWorkbooks = new HashSet<string>();
        /// <summary>
        /// True only for the first run of UpdatesBackgroundWorker_DoWork, which passes it to
        /// CheckForUpdates and then clears it, so any later run passes false.
        /// </summary>
        private bool _checkUpdatesNotification = true;

        /// <summary>
        /// Must be called on an STA thread, or it throws ThreadStateException; the dispatcher and
        /// main-thread scheduler captured here are bound to that thread for the controller's
        /// lifetime.
        /// </summary>
        public AppController(IReactiveMessageQueue messageQueue,
            IKernelFacade kernelFacade,
            IExcelConnection excelConnection,
            IApplicationSettingsRepository applicationSettingsRepository,
            IApplicationSettings currentSettings,
            ISubject<IDataSourceSettings> dataSourceSettingStream,
            ISubject<IEnvironmentSettings> environmentSettingsStream,
            IWindowTracker windowTracker,
            IApplicationVersionController applicationVersionController,
            IConnectedWorkbooksRepository connectedWorkbooksRepository,
            IConnectedWorksheetRepository connectedWorksheetRepository,
            IWorkbookTracker workbookTracker,
            IDorriliaEmailSender emailSender,
            IWorksheetProxyRepository worksheetProxyRepository,
            IUpdatesController updatesController,
            IDataSourceHelper dataSourceHelper,
            IRibbonMessageFactory ribbonMessageFactory,
            IApplicationHostInformationProvider applicationHostInformationProvider,
            IExcelStringProvider excelStringProvider,
            IWebView2ConfigurationProvider webView2ConfigurationProvider,
            ISsoViewFactory ssoViewFactory,
            IWorkspaceAccessProvider workspaceAccessProvider,
            RemoveAutoFilterOnRefreshFeatureToggle removeAutoFilterOnRefreshFeatureToggle,
            ExcelTaskPaneManager excelTaskPaneManager,
            IConnectionGroupTracker connectionGroupTracker,
            FrontdoorSettingsToggle frontdoorSettingsToggle,
            ISubject<User> userStream)
        {
            _updatesController = updatesController;
            _applicationVersionController = applicationVersionController;

            // The check comes before Dispatcher.CurrentDispatcher is read, because on a thread
            // without a dispatcher that property creates a new one, and UI work would then be
            // posted to the wrong thread.
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                _log.Error("AppController Cannot construct a AppController on a background Thread.");
                throw new ThreadStateException("Cannot construct a AppController on a background Thread.");
            }

            _uiDispatcher = Dispatcher.CurrentDispatcher;

            _messageQueue = messageQueue;
            _kernelFacade = kernelFacade;
            _excelConnection = excelConnection;

            _applicationSettingsRepository = applicationSettingsRepository;
            _currentSettings = currentSettings;
            _dataSourceSettingStream = dataSourceSettingStream;
            _environmentSettingsStream = environmentSettingsStream;

            _windowTracker = windowTracker;
            _connectedWorkbooksRepository = connectedWorkbooksRepository;
            _connectedWorksheetRepository = connectedWorksheetRepository;
            _workbookTracker = workbookTracker;
            // The workbook settings object is read from currentSettings once, here; the
            // constructor does not read it again.
            _workBookSettings = currentSettings.WorkbookSettings;
            _emailSender = emailSender;
            _worksheetProxyRepository = worksheetProxyRepository;
            _dataSourceHelper = dataSourceHelper;
            _applicationHostInformationProvider = applicationHostInformationProvider;
            _ribbonMessageFactory = ribbonMessageFactory;
            _excelStringProvider = excelStringProvider;
            _webView2ConfigurationProvider = webView2ConfigurationProvider;
            _ssoViewFactory = ssoViewFactory;
            _workspaceAccessProvider = workspaceAccessProvider;
            _removeAutoFilterOnRefreshFeatureToggle = removeAutoFilterOnRefreshFeatureToggle;

            // Every pushed user goes through OnUserChanged, which ignores a value equal to the
            // current user.
            userStream.Subscribe(u => OnUserChanged(u));

            // With no Excel connection, no sheet, workbook or window events are hooked, and the
            // controller gets no Excel notifications.
            if (_excelConnection != null)
            {
                _excelConnection.OnSheetActivated += ExcelApp_OnActiveSheetChanged;
                _excelConnection.OnSheetDeactivated += ExcelApp_OnActiveSheetDeactivated;
                _excelConnection.OnSheetDeleted += ExcelApp_OnSheetDeleted;
                _excelConnection.OnSheetChange += ExcelApp_OnSheetChange;
                _excelConnection.OnWorkbookActivate += ExcelApp_OnWorkbookActivated;
                _excelConnection.OnWorkbookClosed += ExcelApp_OnWorkbookClosed;
                _excelConnection.OnWindowActivated += ExcelApp_OnWindowActivated;
                _excelConnection.OnAllWorkbooksClosed += ExcelApp_OnAllWorkbooksClosed;
            }

            // Under universal login there is no data source. Otherwise the first data source whose
            // Name equals SelectedDataSourceName is used, and the value is null when none matches.
            _currentDataSource = _currentSettings.UseUniversalLogin
                ? null
                : _currentSettings.DataSources.FirstOrDefault(d => d.Name == _currentSettings.SelectedDataSourceName);

            // A data source and environment settings exclude each other: choosing a data source
            // clears _currentEnvironmentSettings, and the environment handler below clears
            // _currentDataSource. A null push is ignored.
            _dataSourceSettingStream.Subscribe(d =>
            {
                if (d is null)
                {
                    return;
                }

                _log.Info("Settings_OnSettingChanged, changing settings...");

                _currentDataSource = d;
                _currentEnvironmentSettings = null;
                _kernelFacade.QuatavioServer = d.QuatavioServer;

                var reopenQuatavio = false;
                if (_currentUser != null)
                {
                    reopenQuatavio = true;
                    // LogoutUser runs before TryUserLogin so the new sign-in targets the QuatavioServer
                    // that was assigned just above.
                    LogoutUser(false);

                    // Listeners are notified once in the signed-out state, then again at the end
                    // after TryUserLogin has run.
                    CallOnValueChanged();
                }

                _log.Info("Settings_OnSettingChanged, new settings saved");

                if (reopenQuatavio)
                {
                    TryUserLogin();
                }

                CallOnValueChanged();
            });

            // Mirrors the data-source handler, but the server address comes from BaseUrl, and the
            // data source is cleared so the auth type later reports "UL".
            _environmentSettingsStream.Subscribe(s =>
            {
                if (s is null)
                {
                    return;
                }

                _log.Info("Settings_OnSettingChanged, changing settings...");

                _currentEnvironmentSettings = s;
                _currentDataSource = null;
                _kernelFacade.QuatavioServer = s.BaseUrl;

                var reopenQuatavio = false;
                if (_currentUser != null)
                {
                    reopenQuatavio = true;
                    // Signs out against the old session before TryUserLogin reconnects to the
                    // server set from BaseUrl above.
                    LogoutUser(false);

                    CallOnValueChanged();
                }

                _log.Info("Settings_OnSettingChanged, new settings saved");

                if (reopenQuatavio)
                {
                    TryUserLogin();
                }

                CallOnValueChanged();
            });

            AddApplicationLogLines();

            // Sets the default view name through the type, so it applies to every ViewConnection,
            // not only to this controller's connections.
            ViewConnection.DefaultViewName = UIStrings.General_DefaultViewName;

            _excelToolbar = excelTaskPaneManager;
            _excelToolbar.OnTaskpaneVisiblityChanged += ExcelToolbar_OnTaskpaneVisiblityChanged;
            _excelToolbar.RefreshedClickedEvent += ExcelToolbar_RefreshedClickedEvent;
            // The task pane starts with no connection attached.
            _excelToolbar.Connection = null;

            // Only created and hooked here; RunWorkerAsync is called at the end of the
            // constructor, once every subscription is in place.
            _updateChecker = new BackgroundWorker();
            _updateChecker.DoWork += UpdatesBackgroundWorker_DoWork;

            _userStream = userStream;
            _connectionTracker = connectionGroupTracker;
            _frontdoorSettingsToggle = frontdoorSettingsToggle;

            #region register handlers

            _mainThreadScheduler = RxApp.MainThreadScheduler;

            // Each task-pane visibility change publishes RefreshRibbonMessage on the main thread,
            // so the ribbon redraws from the UI thread.
            _kernelFacade.TaskPaneFactory.VisibilityChanged
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                    _messageQueue.Publish(new RefreshRibbonMessage()));

            messageQueue.MessageStream<TryLoginMessage>()
                .ObserveOn(_mainThreadScheduler)
                .Subscribe(_ => TryUserLogin());

            messageQueue.MessageStream<RefreshWorksheetMessage>()
                .ObserveOn(_mainThreadScheduler)
                .Subscribe(async _ => await RefreshWorksheetAsync());

            messageQueue.MessageStream<RefreshWorksheetsMessage>()
                .ObserveOn(_mainThreadScheduler)
                .Subscribe(async m => await RefreshWorksheetsAsync(m.ConnectionIds, m.ShowUi));

            // ReadWrite maps to true and every other connection type to false.
            messageQueue.MessageStream<CreateConnectionMessage>()
                .ObserveOn(_mainThreadScheduler)
                .Subscribe(m => CreateConnectionAsync(m.ConnectionType == ConnectionType.ReadWrite));

            // The duplicate task is passed to HandleExceptions, so a failure is routed through it.
            messageQueue.MessageStream<CloneConnectionMessage>()
                .ObserveOn(_mainThreadScheduler)
                .Subscribe(_ => HandleExceptions(DuplicateConnectionAsync()));

            messageQueue.MessageStream<OpenUriMessage>()
                .ObserveOn(_mainThreadScheduler)
                .Subscribe(m => OpenUrl(m.Uri));

            messageQueue.MessageStream<SettingsMessage>()
                .ObserveOn(_mainThreadScheduler)
                .Subscribe(_ => ShowSettingsDialog());

            messageQueue.MessageStream<EmailSupportMessage>()
                .ObserveOn(_mainThreadScheduler)
                .Subscribe(m => EmailSupport(m.EmailAddress, m.MailToAddress, m.Subject, m.Body, m.AttachmentFileNames));

            // The stream is split by Connection: a message without a connection goes to the
            // single-sheet PivotAndFilterAsync, and one with a connection goes to the grouped
            // handler below, so each message is handled by exactly one of the two.
            messageQueue.MessageStream<PivotAndFilterMessage>()
                .Where(m => m.Connection == null)
                .ObserveOn(_mainThreadScheduler)
                .Subscribe(async m => HandleExceptions(PivotAndFilterAsync(m.SyncConnectionWithQUATAVIO)));
            // A grouped connection pivoted in the dialog: its group's sheets are refreshed and synced with the changes.
            messageQueue.MessageStream<PivotAndFilterMessage>()
                .Where(m => m.Connection != null)
                .ObserveOn(_mainThreadScheduler)
                .Subscribe(async m => HandleExceptions(RefreshAndSyncWorksheets(m.Connection, m.Sheet,
                    await GetMultiSheetConnectionSheets(_connectionTracker.GetGroupedConnectionsByConnection(m.Connection).Item2), m.Changes)));

            // This subscription has no ObserveOn, so CheckForUpdates runs on whichever thread
            // published the message.
            messageQueue.MessageStream<CheckForUpdatesMessage>()
                .Subscribe(_ => _updatesController.CheckForUpdates(false, true));

            messageQueue.MessageStream<UpdateAddinAfterCloseMessage>()
                .ObserveOn(_mainThreadScheduler)
                .Subscribe(_ => _updatesController.SetDownloadUpdatesFlag());

            messageQueue.MessageStream<TryLogoutMessage>()
                .ObserveOn(_mainThreadScheduler)
                .Subscribe(_ => LogoutUser(false));

            // Only a successful logout result calls LogoutUser(true); a failed result is ignored
            // and the user stays signed in.
            messageQueue.MessageStream<LogoutResultMessage>()
                .ObserveOn(_mainThreadScheduler)
                .Subscribe(m =>
                    {
                        if (m.Success)
                        {
                            LogoutUser(true);
                        }
                    });

            messageQueue.MessageStream<ShowDataSourcesDialogMessage>()
                .ObserveOn(_mainThreadScheduler)
                .Subscribe(_ => ShowDataSources());

            messageQueue.MessageStream<RemapConnectionMessage>()
                .ObserveOn(_mainThreadScheduler)
                .Subscribe(async m => await RemapConnectionAsync());

            // Also not marshalled to the main-thread scheduler, so the remap attempt starts on the
            // publishing thread.
            messageQueue.MessageStream<RemapConnectionsMessage>()
                .Subscribe(async m =>
                {
                    // A saved remap disables the dialog row's Remap button (a grouped row is matched by its group id).
                    if ((await TryRemapConnectionAsync(m.Connection.Guid)).Item1)
                        _messageQueue.Publish(new OnConnectionsRemappedMessage(m.Connection.GroupId ?? m.Connection.Guid));
                });

            // Throttle lets a version check through only after 5 seconds without a new message.
            // For example, messages at 0 s, 2 s and 4 s give one check at about 9 s, run off the
            // UI thread.
            messageQueue.MessageStream<CheckApplicationVersionMessage>()
                .Throttle(TimeSpan.FromSeconds(5))
                .Subscribe(m => _applicationVersionController.CheckApplicationVersion());

            messageQueue.MessageStream<ApplicationVersionDeprecatedMessage>()
                .ObserveOn(_mainThreadScheduler)
                .Subscribe(m => HandleDeprecatedMessage(m));

            messageQueue.MessageStream<ApplicationVersionEndOfLifeMessage>()
                .ObserveOn(_mainThreadScheduler)
                .Subscribe(m => HandleEolMessage(m));

            messageQueue.MessageStream<InitialiseWorkbookMessage>()
                .ObserveOn(_mainThreadScheduler)
                .Subscribe(async m => await InitialiseWorkbook(m.ConnectedWorkbook));

            messageQueue.MessageStream<WhatsNewMessage>()
                .ObserveOn(_mainThreadScheduler)
                .Subscribe(m => WhatsNew());

            messageQueue.MessageStream<SyncConnectionsMessage>()
                .ObserveOn(_mainThreadScheduler)
                .Subscribe(async m => await SyncConnectionsWithQUATAVIO(m.ConnectionIds, true, false));

            // log each message when passed through PublishMessage(IRibbonMessage message)
            messageQueue.MessageStream<IRibbonMessage>()
                .ObserveOn(_mainThreadScheduler)
                .Subscribe(async m => _log.Info($"Ribbon-Action : {_ribbonMessageFactory.Create(m)};"));
            #endregion

            // DoWork casts the argument with "as" to Tuple<string, string, Dispatcher>, so this
            // tuple must keep that shape. Any other type would make args null, and reading Item1
            // would throw on the worker thread. Item1 is the name of the running method.
            _updateChecker.RunWorkerAsync(Tuple.Create(MethodBase.GetCurrentMethod().Name, "", Dispatcher.CurrentDispatcher));

            // Subscribed last, so a workbook-availability value arrives only after every other
            // handler and field is set.
            workbookTracker.IsWorkbookAvailableStream
                .Subscribe(OnIsWorkbookAvailableChanged);
        }

        /// <summary>
        /// Applies a user pushed on the user stream. A null user closes the window and disables the
        /// toolbar. A signed-in user has their identity, auth type, culture, time zone and, if
        /// enabled, tenant recorded as custom log metrics.
        /// </summary>
        private void OnUserChanged(User u)
        {
            // Uses ==, so pushing the current user again does not repeat the metrics, the log line
            // or the change notification.
            if (_currentUser == u)
            {
                return;
            }

            _currentUser = u;

            if (_currentUser is null)
            {
                // When the user goes to null, the Dorrilia window is closed if it is open, and the
                // toolbar is disabled further down.
                DorriliaWindow.CloseIfOpen();

                _log.Info("User == null");
            }
            else
            {
                _log?.AddCustomMetrics("User Id", UserID);
                // Environment settings give "UL"; otherwise the current data source decides
                // between "SSO" (IsSso true) and "HTOKEN".
                _log?.AddCustomMetrics("Auth Type",
                    _currentEnvironmentSettings != null ? "UL" : _currentDataSource.IsSso ? "SSO" : "HTOKEN");
                _log?.AddCustomMetrics("UI Culture", CultureInfo.CurrentUICulture.Name);
                _log?.AddCustomMetrics("Culture", CultureInfo.CurrentCulture.Name);
                _log?.AddCustomMetrics("TimeZone", TimeZone.CurrentTimeZone.StandardName);

                // Any exception from the tenant toggle or the tenant lookup is swallowed, so
                // sign-in carries on without the "Tenant" metric.
                try
                {
                    if (_kernelFacade.TenantLoggingFeatureToggle.FeatureValue)
                    {
                        string tenant = GetTenantEmail();
                        _log?.AddCustomMetrics("Tenant", tenant);
                    }
                }
                catch
                {

                }

                _log.Info($"User {UserID} Logged In @ {DateTime.Now}");
            }

            // The toolbar is enabled exactly when a user is set, for both branches above.
            _excelToolbar.IsEnabled = _currentUser is not null;

            CallOnValueChanged();
        }

        /// <summary>
        /// Tries to send directly through the email sender with the attachments. If that fails, it
        /// opens a mailto URL built by formatting mailtoAddress with subject as {0} and body as
        /// {1}. For example, a template ending "?subject={0}&amp;body={1}" gets both filled in.
        /// Attachments and emailAddress are not carried into the fallback.
        /// </summary>
        public void EmailSupport(string emailAddress, string mailtoAddress, string subject, string body, params string[] attachmentFileNames)
        {
            bool bSent = _emailSender.TrySendMail(emailAddress, subject, body, attachmentFileNames);

            if (bSent == false)
            {
                OpenUrl(string.Format(mailtoAddress, subject, body));
            }

        }

        /// <summary>
        /// Resolves the requested connection ids to sheet objects first, then refreshes only the
        /// sheets that were found.
        /// </summary>
        private async Task RefreshWorksheetsAsync(IEnumerable<Guid> connectionIds, bool showUi)
        {
            var sheets = await GetSheets(connectionIds);

            RefreshWorksheets(sheets, showUi);
        }

        /// <summary>
        /// Walks the open Excel sheets in the order GetSheets returns them and keeps each sheet
        /// whose tracked connection's Guid is still in the requested set. Removing the Guid on a
        /// match means each id yields at most one sheet, the first one found. For example, ids {A}
        /// with sheets 1 and 2 both bound to A returns only sheet 1. Unknown ids and an empty input
        /// give an empty list.
        /// </summary>
        private async Task<IEnumerable<ISheet>> GetSheets(IEnumerable<Guid> connectionIds)
        {
            List<ISheet> sheets = new();
            // Item1 of each returned tuple is the Excel sheet id, used below both as the tracker
            // key and as the repository key.
            var excelSheets = (await _excelConnection.GetSheets(true)).Select(x => x.Item1);
            var connectionSet = connectionIds.ToHashSet();

            foreach (long excelSheetId in excelSheets)
            {
                if (_connectionTracker.TryGetConnection(excelSheetId, out DorriliaConnection conn) && 
                    connectionSet.Remove(conn.Guid))
                {
                    sheets.Add(await _kernelFacade.SheetRepository.Read(excelSheetId));
                }
            }

            return sheets;
        }

        /// <summary>
        /// Runs on the BackgroundWorker's thread, not the UI thread. It unpacks the tuple from the
        /// constructor and runs the update check, showing a notification only on the first run.
        /// </summary>
        private void UpdatesBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var args = e.Argument as Tuple<string, string, Dispatcher>;
            string methodName = args.Item1;
            Dispatcher appDispatcher = args.Item3;

            _updatesController.CheckForUpdates(_checkUpdatesNotification, false);
            _checkUpdatesNotification = false;
        }
    }
}
