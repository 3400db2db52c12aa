using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Core.WPF.UI.Commands;
using Dorrilia.Core.WPF.UI.ViewModels;
using Dorrilia.Extensions.ProxyResolver.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.Settings;
using DynamicData.Binding;
using RestSharp;
using DataSourceSettingsViewModel = Dorrilia.Plugins.Excel.GUI.Classes.Settings.DataSourceSettingsViewModel;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    /// <summary>
    /// Represents DataSources list.
    /// </summary>
    public class DataSourcesViewModel : BaseViewModel
    {
        /// <summary>
        /// Publishes the login request; the handler is not in this class.
        /// </summary>
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IProxyResolver _proxyResolver;

        /// <summary>
        /// The selected data source; its PropertyChanged is subscribed only while it is selected.
        /// </summary>
        private IDataSourceSettingsViewModel _selDataSource;
        private readonly IDataSourceHelper _dataSourceHelper;
        private bool? _isAuthServerTestValid;
        private bool? _isQUATAVIOServerTestValid;
        private bool _isConnectionTestInProgress;
        private bool _isAuthConnectionTestInProgress;
        private string _quatavioServerTestMessage;
        private string _authServerTestMessage;
        /// <summary>
        /// Replaced on every connection test, so only the latest test's token is checked after each
        /// await.
        /// </summary>
        private CancellationTokenSource _cts;
        private bool _useUniversalLogin;
        private IEnvironmentSettings _selectedUniversalLoginEnvironment;
        private bool _enableFrontDoor;

        /// <summary>
        /// Gets or sets the environments.
        /// </summary>
        /// <value>
        /// The environments.
        /// </value>
        public IObservableCollection<IEnvironmentSettings> Environments { get; set; } = new ObservableCollectionExtended<IEnvironmentSettings>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSourcesViewModel"/> class.
        /// </summary>
        public DataSourcesViewModel()
        {
        }

        /// <summary>
        /// Represents the Login command
        /// </summary>
        public ICommand LoginCommand { get; }

        /// <summary>
        /// Represents the AddDataSource command
        /// </summary>
        public ICommand AddDataSourceCommand { get; }

        /// <summary>
        /// Represents the RemoveDataSource command
        /// </summary>
        public ICommand RemoveDataSourceCommand { get; }

        /// <summary>
        /// Represents the ConnectionTest command
        /// </summary>
        public ICommand ConnectionTestCommand { get; }

        /// <summary>
        /// Represents the OpenHelp command
        /// </summary>
        public ICommand OpenHelpCommand { get; }

        /// <summary>
        /// Represents the OpenFindFriendlyURLWebPage command
        /// </summary>
        public ICommand OpenFindFriendlyURLWebPage { get; }

        /// <summary>
        /// Gets the selected data source.
        /// </summary>
        public IDataSourceSettingsViewModel SelectedDataSource
        {
            get => _selDataSource;
            set
            {
                if (_selDataSource == value)
                {
                    return;
                }

                // Unsubscribe the old selection first so edits to a data source that is no longer
                // selected don't reset or cancel the current test.
                if (_selDataSource != null)
                {
                    _selDataSource.PropertyChanged -= SelDataSource_OnValueChanged;
                }

                _selDataSource = value;

                if (_selDataSource != null)
                {
                    _selDataSource.PropertyChanged += SelDataSource_OnValueChanged;
                }

                // Results from a previous selection no longer apply, and a running test is
                // cancelled so it cannot write results for the new one.
                ResetTestProperties();
                CancelConnectionTest();
                RaisePropertyChangedEvent(nameof(SelectedDataSource));
            }
        }

        /// <summary>
        /// Gets or sets a flag indicating weather the Universal login should be used for the newly added DSs
        /// </summary>
        /// <value>
        /// A flag indicating weather the Universal login should be used for the newly added DSs
        /// </value>
        public bool UseUniversalLogin
        {
            get => _useUniversalLogin;
            set
            {
                if (_useUniversalLogin == value)
                {
                    return;
                }

                _useUniversalLogin = value;

                RaisePropertyChangedEvent(nameof(UseUniversalLogin));
            }
        }

        /// <summary>
        /// When set at construction, UseUniversalLogin is forced on as well.
        /// </summary>
        public bool EnableFrontDoor
        {
            get => _enableFrontDoor;
            set
            {
                if (_enableFrontDoor == value)
                {
                    return;
                }

                _enableFrontDoor = value;
                RaisePropertyChangedEvent(nameof(EnableFrontDoor));
            }
        }

        /// <summary>
        /// Gets or sets the Selected Universal Login Environment
        /// </summary>
        /// <value>
        /// The Selected Universal Login Environment
        /// </value>
        public IEnvironmentSettings SelectedUniversalLoginEnvironment
        {
            get => _selectedUniversalLoginEnvironment;
            set
            {
                if (_selectedUniversalLoginEnvironment == value)
                {
                    return;
                }

                _selectedUniversalLoginEnvironment = value;
                RaisePropertyChangedEvent(nameof(SelectedUniversalLoginEnvironment));
            }
        }

        /// <summary>
        /// Gets a flag indicating if the auth connection test is <code>valid</code>
        /// </summary>
        /// <value>
        /// A flag indicating if the auth connection test is <code>valid</code>
        /// </value>
        public bool? IsAuthServerTestValid
        {
            get => _isAuthServerTestValid;

            set
            {
                if (_isAuthServerTestValid == value)
                {
                    return;
                }

                _isAuthServerTestValid = value;
                RaisePropertyChangedEvent(nameof(IsAuthServerTestValid));
            }
        }

        /// <summary>
        /// Gets a flag indicating if the quatavio connection test is <code>valid</code>
        /// </summary>
        /// <value>
        /// A flag indicating if the quatavio connection test is <code>valid</code>
        /// </value>
        public bool? IsQUATAVIOServerTestValid
        {
            get => _isQUATAVIOServerTestValid;

            set
            {
                if (_isQUATAVIOServerTestValid == value)
                {
                    return;
                }

                _isQUATAVIOServerTestValid = value;
                RaisePropertyChangedEvent(nameof(IsQUATAVIOServerTestValid));
            }
        }

        /// <summary>
        /// Gets the QUATAVIO server test message.
        /// </summary>
        /// <value>
        /// The QUATAVIO server test message.
        /// </value>
        public string QUATAVIOServerTestMessage
        {
            get => _quatavioServerTestMessage;

            set
            {
                if (_quatavioServerTestMessage == value)
                {
                    return;
                }

                _quatavioServerTestMessage = value;
                RaisePropertyChangedEvent(nameof(QUATAVIOServerTestMessage));
            }
        }

        /// <summary>
        /// Gets the Auth server test message.
        /// </summary>
        /// <value>
        /// The Auth server test message.
        /// </value>
        public string AuthServerTestMessage
        {
            get => _authServerTestMessage;

            set
            {
                if (_authServerTestMessage == value)
                {
                    return;
                }

                _authServerTestMessage = value;
                RaisePropertyChangedEvent(nameof(AuthServerTestMessage));
            }
        }

        /// <summary>
        /// Gets a flag indicating if the connection test is in progress.
        /// </summary>
        /// <value>
        /// A flag indicating if the connection test is in progress.
        /// </value>
        public bool IsConnectionTestInProgress
        {
            get => _isConnectionTestInProgress;

            set
            {
                if (_isConnectionTestInProgress == value)
                {
                    return;
                }

                _isConnectionTestInProgress = value;
                RaisePropertyChangedEvent(nameof(IsConnectionTestInProgress));
            }
        }

        /// <summary>
        /// Gets a flag indicating if the Auth connection test is in progress.
        /// </summary>
        /// <value>
        /// A flag indicating if the Auth connection test is in progress.
        /// </value>
        public bool IsAuthConnectionTestInProgress
        {
            get => _isAuthConnectionTestInProgress;

            set
            {
                if (_isAuthConnectionTestInProgress == value)
                {
                    return;
                }

                _isAuthConnectionTestInProgress = value;
                RaisePropertyChangedEvent(nameof(IsAuthConnectionTestInProgress));
            }
        }

        /// <summary>
        /// Gets or sets the data sources.
        /// </summary>
        /// <value>
        /// The data sources.
        /// </value>
        public Classes.Settings.DataSources DataSources { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSourcesViewModel" /> class.
        /// </summary>
        /// <param name="messageQueue">The message queue.</param>
        /// <param name="selectedDataSource">The selectedDataSource.</param>
        /// <param name="dataSources">The data sources.</param>
        /// <param name="useUniversalLogin">The useUniversalLogin</param>
        /// <param name="selectedUniversalLoginEnvironment">The Selected Universal Login Environment</param>
        /// <param name="universalLoginEnvironments">The Universal Login Environments</param>
        /// <param name="proxyResolver">The proxy resolver.</param>
        /// <param name="dataSourceHelper">The data source helper.</param>
        /// <param name="enableFrontDoor">Enables/Disables Front Door URL fetching</param>
        public DataSourcesViewModel(
            IReactiveMessageQueue messageQueue,
            IDataSourceSettingsViewModel selectedDataSource,
            IEnumerable<DataSourceSettingsViewModel> dataSources,
            bool useUniversalLogin,
            IEnvironmentSettings selectedUniversalLoginEnvironment,
            IEnumerable<IEnvironmentSettings> universalLoginEnvironments,
            IProxyResolver proxyResolver,
            IDataSourceHelper dataSourceHelper,
            bool enableFrontDoor)
        {
            _messageQueue = messageQueue;
            _proxyResolver = proxyResolver;
            _dataSourceHelper = dataSourceHelper;
            // Created before SelectedDataSource is assigned, because the setter calls
            // CancelConnectionTest, which reads _cts.
            _cts = new CancellationTokenSource();

            DataSources = new Classes.Settings.DataSources(dataSources.ToList());
            // Matched by name, so selectedDataSource must not be null. If no data source has that
            // name, the selection stays null.
            SelectedDataSource = DataSources
                .Where(i => i.Name == selectedDataSource.Name)
                .FirstOrDefault();

            Environments = new ObservableCollectionExtended<IEnvironmentSettings>(universalLoginEnvironments);
            // Front Door requires universal login, so enabling it turns universal login on
            // regardless of the passed flag.
            UseUniversalLogin = useUniversalLogin || enableFrontDoor;
            EnableFrontDoor = enableFrontDoor;
            // Falls back to the first environment. This is null when the list is empty.
            SelectedUniversalLoginEnvironment = selectedUniversalLoginEnvironment ?? Environments.FirstOrDefault();

            LoginCommand = new RelayCommand(x => Login());
            AddDataSourceCommand = new RelayCommand(x => AddDataSource());
            RemoveDataSourceCommand = new RelayCommand(x => RemoveDataSource());
            ConnectionTestCommand = new RelayCommand(x => ConnectionTest());
            OpenHelpCommand = new RelayCommand(x => OpenAddInHelpPageCommandImplementation());
            OpenFindFriendlyURLWebPage = new RelayCommand(x => OpenFindFriendlyURLWebPageCommandImplementation());
        }

        /// <summary>
        /// Keeps derived fields of the selected data source consistent and makes any edit
        /// invalidate earlier test results.
        /// </summary>
        private void SelDataSource_OnValueChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            var propertyName = eventArgs.PropertyName;

            // A change to the endpoints or the SSO mode makes the last test result meaningless.
            if (propertyName == nameof(SelectedDataSource.QuatavioServer)
                || propertyName == nameof(SelectedDataSource.AuthServer)
                || propertyName == nameof(SelectedDataSource.IsSso))
            {
                ResetTestProperties();
                CancelConnectionTest();
            }

            // Names are kept unique. If another data source already has this name, it is replaced
            // with the next free suffixed form. For example, a second "Prod" becomes "Prod (1)",
            // or "Prod (2)" if "Prod (1)" is taken.
            if (propertyName == nameof(SelectedDataSource.Name))
            {
                var createdName  = CreateDataSourceName(SelectedDataSource.Name, 0);

                if (createdName != SelectedDataSource.Name)
                {
                    SelectedDataSource.Name = createdName;
                    // Returns without raising SelectedDataSource here, because assigning Name
                    // raises its own change for the new value.
                    return;
                }
            }

            if (propertyName == nameof(SelectedDataSource.AuthSsoServer))
            {
                // The helper decides whether the SSO address needs a parameter added; the result
                // is written back to the same property.
                SelectedDataSource.AuthSsoServer =
                    _dataSourceHelper.AppendParamToSsoIfNeeded(SelectedDataSource.AuthSsoServer);
            }

            if (propertyName == nameof(SelectedDataSource.QuatavioServer)
                || propertyName == nameof(SelectedDataSource.IsSso))
            {
                // The auth server always mirrors the QUATAVIO server after either of these changes.
                SelectedDataSource.AuthServer = SelectedDataSource.QuatavioServer;
            }

            RaisePropertyChangedEvent(nameof(SelectedDataSource));
        }

        private void Login()
        {
            _messageQueue.Publish(new TryLoginMessage());
        }

        /// <summary>
        /// Adds "Default", or the first free "Default (n)" when that name is taken.
        /// </summary>
        private void AddDataSource()
        {
            var defaultDataSource = DataSourceSettingsViewModel
                .CreateDefaultBasicSettings(CreateDataSourceDefaultName("Default", 0));

            DataSources.Add(defaultDataSource);
        }

        private void RemoveDataSource()
        {
            var curDataSource = SelectedDataSource as DataSourceSettingsViewModel;
            // The index is read before removal so the neighbour at the same position can be
            // selected afterwards.
            var index = DataSources.IndexOf(curDataSource);
            if (index < 0) return;
            DataSources.Remove(curDataSource);
            
            // With no data sources left, the selection is not changed here.
            if (DataSources.Count > 0)
            {
                // Removing the last item leaves the index one past the end, so step back to the
                // new last item.
                if (index >= DataSources.Count) index--;
                SelectedDataSource = DataSources[index];
            }
        }

        /// <summary>
        /// async void because it is driven by a command. Starting a new test cancels any test
        /// already running.
        /// </summary>
        private async void ConnectionTest()
        {
            if (SelectedDataSource == null)
                return;
            _cts.Cancel();
            _cts = new CancellationTokenSource();
            var cts = _cts;

            IsConnectionTestInProgress = true;

            var quatavioResult = await RequestResponseResult(SelectedDataSource.QuatavioServer);

            // Checked after each await. A newer test or a selection change may have cancelled this
            // one, and its results must then be cleared instead of shown.
            if (cts.IsCancellationRequested)
            {
                if (cts == _cts)
                    ResetTestProperties();
                return;
            }
            (IsQUATAVIOServerTestValid, QUATAVIOServerTestMessage) = quatavioResult;

            // The sign-in server is tested only when it differs from the QUATAVIO server and an SSO
            // address is set. Otherwise the auth results stay as they were.
            if (
                SelectedDataSource.FrontDoor != SelectedDataSource.QuatavioServer
                && !String.IsNullOrEmpty(SelectedDataSource.AuthSsoServer)
                )
            {
                IsAuthConnectionTestInProgress = true;
                var authResult = await RequestResponseResult(SelectedDataSource.FrontDoor);
                if (cts.IsCancellationRequested)
                {
                    if (cts == _cts)
                        ResetTestProperties();
                    return;
                }
                (IsAuthServerTestValid, AuthServerTestMessage) = authResult;
            }

            if (cts.IsCancellationRequested)
            {
                if (cts == _cts)
                    ResetTestProperties();
                return;
            }

            IsConnectionTestInProgress = false;
            IsAuthConnectionTestInProgress = false;
        }

        /// <summary>
        /// Returns null validity with an empty message when cancelled. A WebException or an invalid
        /// address is turned into a result; any other exception propagates to the caller.
        /// </summary>
        private async Task<(bool? IsValid, string Message)> RequestResponseResult(string baseUrl)
        {
            try
            {
                var client = new RestClient(baseUrl) {Proxy = _proxyResolver.ResolveProxy(baseUrl)};
                var request = new RestRequest {Resource = baseUrl, Method = Method.POST};            
                // Uses the current _cts token, so a later ConnectionTest or selection change
                // aborts this request.
                var response = await client.ExecuteGetTaskAsync(request, _cts.Token);

                if (response.ErrorException != null)
                {
                    // Rethrown so the transport error is handled by the WebException branch below.
                    throw response.ErrorException;
                }

                return (response.StatusCode.IsSuccess(), response.StatusCode.ToString());
            }
            catch (TaskCanceledException)
            {
                return (null, "");
            }
            catch (Exception ex) when (ex is UriFormatException || ex is ArgumentException)
            {
                return (false, ex.Message);
            }
            catch (WebException ex)
            {
                // Starts as false. It becomes true only if the exception reports a Success status.
                var isValid = new bool();

                if (ex.Status == WebExceptionStatus.Success)
                {
                    isValid = true;
                }

                return (isValid, ex.Status.ToString());
            }
        }
        
        /// <summary>
        /// Tries name, then "name (1)", "name (2)" and so on, and returns the first one not used by
        /// any data source.
        /// </summary>
        private string CreateDataSourceDefaultName(string name, int num)
        {
            var createdName = (num == 0) ? name : $"{name} ({num})";

            if (DataSources.Where(i => i.Name == createdName).FirstOrDefault() != null)
            {
                createdName = CreateDataSourceDefaultName(name, ++num);
            }
            
            return createdName;
        }

        /// <summary>
        /// Counts more than one match because the data source being renamed already carries the
        /// name. A single match means the name is unique.
        /// </summary>
        private string CreateDataSourceName(string name, int num)
        {

            var createdName = name;

            if (DataSources.Where(i => i.Name == createdName).Count() > 1)
            {
                // The suffix starts at num + 1, so the unsuffixed name, which is already taken, is
                // skipped.
                createdName = CreateDataSourceDefaultName(name, ++num);
            }

            return createdName;
        }

        /// <summary>
        /// Cancels at most once per token source. ConnectionTest replaces the source before each
        /// test.
        /// </summary>
        private void CancelConnectionTest()
        {
            if (!_cts.IsCancellationRequested)
            {
                _cts.Cancel();
            }
        }

        /// <summary>
        /// Null means "not tested" for the result flags and the messages.
        /// </summary>
        private void ResetTestProperties()
        {
            IsConnectionTestInProgress = false;
            IsAuthConnectionTestInProgress = false;
            IsAuthServerTestValid = null;
            IsQUATAVIOServerTestValid = null;
            AuthServerTestMessage = null;
            QUATAVIOServerTestMessage = null;
        }

        private void OpenFindFriendlyURLWebPageCommandImplementation()
        {
            Process.Start(GUIStringsRes.URL_HelpFindSSOURL);
        }

        private void OpenAddInHelpPageCommandImplementation()
        {
            Process.Start(GUIStringsRes.URL_AddIn_Help);
        }
    }
}
