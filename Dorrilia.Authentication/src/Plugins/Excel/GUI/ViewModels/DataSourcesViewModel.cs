/*
 * View model for editing a list of data source settings: it tracks the selected source, keeps
 * source names unique, adds and removes sources, and runs a connection test against the selected
 * source's servers. Selecting another source, or editing its server or SSO fields, clears the test
 * results and cancels a running test through the shared CancellationTokenSource. Each test run
 * replaces that source and keeps its own copy, so a superseded run can see it was cancelled and
 * leave the results to the newer run. Commands wrap the private methods, and login is passed to
 * the message queue as a TryLoginMessage.
 */
using Dorrilia.Authentication;
using Dorrilia.Authentication.Interfaces;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Extensions.ProxyResolver.Interfaces;
using Dorrilia.Integrations.Common.Settings;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.WPF.UI;
using Dorrilia.WPF.UI.Commands;
using Dorrilia.WPF.UI.ViewModels;
using Dorrilia.WPF.UI.ViewModels.Interfaces;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    public class DataSourcesViewModel : BaseViewModel
    {
        #region Fields

        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IProxyResolver _proxyResolver;
        /// <summary>
        /// The selected source; the SelectedDataSource setter moves the PropertyChanged handler
        /// onto whichever source this holds.
        /// </summary>
        private IDataSourceSettingsViewModel _selDataSource;
        private bool? _isAuthServerTestValid;
        private bool? _isQuatavioServerTestValid;
        private bool _isConnectionTestInProgress;
        private bool _isAuthConnectionTestInProgress;
        private string _quatavioServerTestMessage;
        private string _authServerTestMessage;
        /// <summary>
        /// Token source for the current connection test. It is replaced at every test start and
        /// cancelled on selection or server edits, and RequestResponseResult reads its token.
        /// </summary>
        private CancellationTokenSource _cts;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves every field, collection and command unset; only the other constructor wires the
        /// queue, sources and commands.
        /// </summary>
        public DataSourcesViewModel() {}

        #endregion

        #region Commands

        public ICommand LoginCommand { get; }
        public ICommand AddDataSourceCommand { get; }
        public ICommand RemoveDataSourceCommand { get; }
        public ICommand ConnectionTestCommand { get; }
        public ICommand OpenHelpCommand { get; }
        public ICommand OpenFindFriendlyURLWebPage { get; }

        #endregion

        #region Properties

        public IDataSourceSettingsViewModel SelectedDataSource
        {
            get => _selDataSource;
            // Assigning the same reference returns early, so it neither resets results nor cancels
            // a test. The handler moves from the old source to the new one, so edits on a
            // deselected source no longer reach this view model.
            set
            {
                if (ReferenceEquals(_selDataSource, value))
                    return;
                if (_selDataSource != null)
                    _selDataSource.PropertyChanged -= SelDataSource_OnValueChanged;
                _selDataSource = value;
                if (_selDataSource != null)
                    _selDataSource.PropertyChanged += SelDataSource_OnValueChanged;
                ResetTestProperties();
                CancelConnectionTest();
                RaisePropertyChangedEvent(nameof(SelectedDataSource));
            }
        }

        /// <summary>
        /// Null means not tested, reset or cancelled; true or false is the last result.
        /// </summary>
        public bool? IsAuthServerTestValid
        {
            get => _isAuthServerTestValid;
            set
            {
                if (_isAuthServerTestValid == value)
                    return;
                _isAuthServerTestValid = value;
                RaisePropertyChangedEvent(nameof(IsAuthServerTestValid));
            }
        }

        public bool? IsQuatavioServerTestValid
        {
            get => _isQuatavioServerTestValid;
            set
            {
                if (_isQuatavioServerTestValid == value)
                    return;
                _isQuatavioServerTestValid = value;
                RaisePropertyChangedEvent(nameof(IsQuatavioServerTestValid));
            }
        }

        public string QuatavioServerTestMessage
        {
            get => _quatavioServerTestMessage;
            set
            {
                if (_quatavioServerTestMessage == value)
                    return;
                _quatavioServerTestMessage = value;
                RaisePropertyChangedEvent(nameof(QuatavioServerTestMessage));
            }
        }

        public string AuthServerTestMessage
        {
            get => _authServerTestMessage;
            set
            {
                if (_authServerTestMessage == value)
                    return;
                _authServerTestMessage = value;
                RaisePropertyChangedEvent(nameof(AuthServerTestMessage));
            }
        }

        /// <summary>
        /// True while a test runs; it is cleared at the end of an uncancelled run or by
        /// ResetTestProperties.
        /// </summary>
        public bool IsConnectionTestInProgress
        {
            get => _isConnectionTestInProgress;
            set
            {
                if (_isConnectionTestInProgress == value)
                    return;
                _isConnectionTestInProgress = value;
                RaisePropertyChangedEvent(nameof(IsConnectionTestInProgress));
            }
        }

        public bool IsAuthConnectionTestInProgress
        {
            get => _isAuthConnectionTestInProgress;
            set
            {
                if (_isAuthConnectionTestInProgress == value)
                    return;
                _isAuthConnectionTestInProgress = value;
                RaisePropertyChangedEvent(nameof(IsAuthConnectionTestInProgress));
            }
        }

        public DataSources DataSources { get; set; }

        #endregion

        #region Ctor

        public DataSourcesViewModel(
            IReactiveMessageQueue messageQueue,
            IDataSourceSettingsViewModel     selectedDataSource,
            IEnumerable<DataSourceSettingsViewModel> dataSources,
            IProxyResolver proxyResolver)
        {
            _messageQueue = messageQueue;
            _proxyResolver = proxyResolver;
            // Created here so that CancelConnectionTest and ConnectionTest have a source to cancel
            // from the start.
            _cts = new CancellationTokenSource();

            DataSources = new DataSources(dataSources.ToList());
            // Matched by Name, not by reference; if no source has that name, the selection stays
            // null. Assigning through the property hooks the change handler.
            SelectedDataSource = DataSources.Where(i => i.Name == selectedDataSource.Name).FirstOrDefault();

            LoginCommand = new RelayCommand(x => Login());
            AddDataSourceCommand = new RelayCommand(x => AddDataSource());
            RemoveDataSourceCommand = new RelayCommand(x => RemoveDataSource());
            ConnectionTestCommand = new RelayCommand(x => ConnectionTest());
            OpenHelpCommand = new RelayCommand(x => OpenAddInHelpPageCommandImplementation());
            OpenFindFriendlyURLWebPage = new RelayCommand(x => OpenFindFriendlyURLWebPageCommandImplementation());
        }

        #endregion

        #region Part of properties

        /// <summary>
        /// Handles edits on the selected source: server and SSO changes invalidate test results,
        /// and name edits are kept unique.
        /// </summary>
        private void SelDataSource_OnValueChanged(object sender, System.ComponentModel.PropertyChangedEventArgs eventArgs)
        {
            switch (eventArgs.PropertyName)
            {
                case nameof(IDataSourceSettingsViewModel.QuatavioServer):
                case nameof(IDataSourceSettingsViewModel.AuthServer):
                case nameof(IDataSourceSettingsViewModel.IsSso):
                    ResetTestProperties();
                    CancelConnectionTest();
                    break;
                case nameof(IDataSourceSettingsViewModel.Name):
                {
                    // When another source already has the edited name, it is replaced with a
                    // numbered one; a second "Prod", for example, becomes "Prod (1)". The return
                    // skips the copy and notification below for this event.
                    var name = CreateDataSourceName(SelectedDataSource.Name, 0);
                    if (name != SelectedDataSource.Name)
                    {
                        SelectedDataSource.Name = name;
                        return;
                    }
                }
                break;
            }

            // Editing QuatavioServer or IsSso copies QuatavioServer into AuthServer. Editing AuthServer
            // alone copies nothing.
            if (eventArgs.PropertyName == nameof(IDataSourceSettingsViewModel.QuatavioServer) ||
                eventArgs.PropertyName == nameof(IDataSourceSettingsViewModel.IsSso))
            {
                SelectedDataSource.AuthServer = SelectedDataSource.QuatavioServer;
            }

            // Runs for every property change not returned from above, including ones the switch
            // does not match.
            RaisePropertyChangedEvent("SelectedDataSource");
        }

        #endregion

        #region Methods
        private void Login()
        {
            _messageQueue.Publish(new TryLoginMessage());
        }

        private void AddDataSource()
        {
            // A new source gets the first free default name ("Default", then "Default (1)"),
            // starts with SSO on, and is not selected.
            var ds = DataSourceSettingsViewModel.CreateDefaultBasicSettings(CreateDataSourceDefaultName("Default", 0));
            ds.IsSso = true;
            DataSources.Add(ds);
        }

        private void RemoveDataSource()
        {
            // The index is read before removal so the item now at that position becomes selected.
            // If the last item went, the new last item is selected. For example, removing index 2
            // of 3 selects index 1. Reselection only happens while a source remains.
            var dataSource = SelectedDataSource as DataSourceSettingsViewModel;
            var index = DataSources.IndexOf(dataSource);
            DataSources.Remove(dataSource);
            // The index is -1 when the selected item was not in the list, and then nothing is
            // reselected.
            if (DataSources.Count > 0 && index >= 0)
            {
                if (index >= DataSources.Count)
                {
                    index--;
                }
                SelectedDataSource = DataSources[index];
            }
        }

        private async void ConnectionTest()
        {
            if (SelectedDataSource == null)
                return;
            // Cancelling any running test first means only the latest run writes results.
            _cts.Cancel();
            _cts = new CancellationTokenSource();
            // This run keeps its own reference; the checks below compare it with _cts to tell
            // whether the run is still the latest.
            var cts = _cts;

            IsConnectionTestInProgress = true;
            // RequestResponseResult reads _cts.Token before its first await, so the request
            // carries this run's token.
            var quatavioResult = await RequestResponseResult(SelectedDataSource.QuatavioServer);
            // A cancelled run clears the results only while it is still current; once a newer test
            // has replaced _cts, that run owns the properties and they are left alone.
            if (cts.IsCancellationRequested)
            {
                if (cts == _cts)
                    ResetTestProperties();
                return;
            }
            (IsQuatavioServerTestValid, QuatavioServerTestMessage) = quatavioResult;

            // The front door is tested only when it differs from the QUATAVIO server and an SSO auth
            // server is set.
            if (SelectedDataSource.FrontDoor != SelectedDataSource.QuatavioServer && !string.IsNullOrEmpty(SelectedDataSource.AuthSsoServer))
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

            // Last cancellation check before the progress flags are cleared.
            if (cts.IsCancellationRequested)
            {
                if (cts == _cts)
                    ResetTestProperties();
                return;
            }

            // Reached only by runs that were not cancelled. Cancelled runs that are still current
            // leave through ResetTestProperties instead.
            IsConnectionTestInProgress = false;
            IsAuthConnectionTestInProgress = false;
        }

        /// <summary>
        /// Returns validity and a message. Validity is null when the request is cancelled. The
        /// message is the HTTP status name or the WebExceptionStatus name. Other exception types
        /// give false validity and the exception message.
        /// </summary>
        private async Task<(bool?, string)> RequestResponseResult(string baseUrl)
        {
            try
            {
                // A new client is made per call, using the URL both as base and as resource, with
                // the proxy the resolver chooses for that URL.
                var client = new RestClient(baseUrl);
                var request = new RestRequest()
                {
                    Resource = baseUrl,
                    Method = Method.POST
                };

                client.Proxy = _proxyResolver.ResolveProxy(baseUrl);

                // Awaiting a cancelled task throws TaskCanceledException, which the first catch
                // below maps to null validity.
                var response = await client.ExecuteGetTaskAsync(request, _cts.Token);

                if (response.ErrorException != null)
                {
                    // Errors reported on the response are rethrown so they reach the catch blocks;
                    // a WebException with status Timeout, for example, returns (false, "Timeout").
                    throw response.ErrorException;
                }

                // Validity comes from IsSuccess on the status code, and the message is the enum
                // name, such as "NotFound".
                return (response.StatusCode.IsSuccess(), response.StatusCode.ToString());
            }
            catch (TaskCanceledException)
            {
                return (null, "");
            }
            catch (WebException exc)
            {
                bool? isValid = false;
                // A WebException whose status is Success still counts as valid.
                if (exc.Status == WebExceptionStatus.Success)
                {
                    isValid = true;
                }
                return (isValid, exc.Status.ToString());
            }
            catch (Exception exc)
            {
                return (false, exc.Message);
            }
        }

        /// <summary>
        /// Recursive search for the first unused name: num 0 tries the bare name, then "name (1)",
        /// "name (2)" and so on. With "Default" and "Default (1)" taken, it returns "Default (2)".
        /// </summary>
        private string CreateDataSourceDefaultName(string name, int num)
        {
            var createdName = num == 0 ? name : string.Format("{0} ({1})", name, num);
            if (DataSources.Where(i => i.Name == createdName).FirstOrDefault() != null)
            {
                createdName = CreateDataSourceDefaultName(name, num + 1);
            }
            return createdName;
        }

        /// <summary>
        /// More than one match is needed because the edited source already carries the name itself.
        /// A duplicate is renamed from "(1)" upward; if "Prod (1)" is also taken, the result is
        /// "Prod (2)".
        /// </summary>
        private string CreateDataSourceName(string name, int num)
        {
            var createdName = name;

            if (DataSources.Where(i => i.Name == createdName).Count() > 1)
            {
                createdName = CreateDataSourceDefaultName(name, num + 1);
            }
            return createdName;
        }

        private void CancelConnectionTest()
        {
            // A source that is already cancelled is skipped; it is not replaced here, because
            // ConnectionTest does that when the next test starts.
            if (!_cts.IsCancellationRequested)
            {
                _cts.Cancel();
            }
        }

        /// <summary>
        /// Returns every test field to the untested state: progress flags false, validity and
        /// messages null.
        /// </summary>
        private void ResetTestProperties()
        {
            IsConnectionTestInProgress = false;
            IsAuthConnectionTestInProgress = false;
            IsAuthServerTestValid = null;
            IsQuatavioServerTestValid = null;
            AuthServerTestMessage = null;
            QuatavioServerTestMessage = null;
        }

        private void OpenFindFriendlyURLWebPageCommandImplementation()
        {
            // Opens the help address stored in the string resources through Process.Start.
            Process.Start(GUIStringsRes.URL_HelpFindSSOURL);
        }
        private void OpenAddInHelpPageCommandImplementation()
        {
            Process.Start(GUIStringsRes.URL_AddIn_Help);
        }
        #endregion
    }
}
