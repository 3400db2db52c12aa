/*
 * Ninject module that loads the saved application settings and, each time a data source's settings
 * are published, rebuilds the authentication, REST client and repository bindings for that data
 * source. Load binds one shared settings subject and calls CreateRestClients, whose subscription
 * does the rebinding for each non-null value. Requests from every client made for a data source
 * feed one subject watched by an authentication refresher. When the refresher reports expiry,
 * those subscriptions are disposed and a logout message is published, which clears the workspace
 * repository and unauthenticates the shared client. Load ends by configuring log4net from a file
 * next to the assembly.
 */
using Dorrilia.Authentication;
using Dorrilia.Authentication.Basic;
using Dorrilia.Authentication.Classes;
using Dorrilia.Authentication.Interfaces;
using Dorrilia.Authentication.SSO;
using Dorrilia.Authentication.Views;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Extensions.ProxyResolver.Interfaces;
using Dorrilia.Extensions.ProxyResolver.Settings;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Data.Quatavio;
using Dorrilia.Plugins.Data.Quatavio.Repositories;
using Dorrilia.Plugins.Data.Quatavio.Serialisation;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.PPTX.Modules;
using log4net;
using log4net.Config;
using Ninject;
using Ninject.Extensions.Factory;
using Ninject.Modules;
using RestSharp;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reactive.Concurrency;
using System.Reflection;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Data.Quatavio.RestClients;
using AuthenticationRefresher = Dorrilia.Plugins.Business.AuthenticationRefresher;
using SessionIdRefresher = Dorrilia.Plugins.Business.SessionIdRefresher;

namespace Dorrilia.PowerPointAddIn.BindingModules
{
    /// <summary>
    /// Load resolves IApplicationSettingsRepository directly, so it must already be bound. The
    /// proxy resolver, timeout provider and session manager are resolved only once settings are
    /// published or clients are used.
    /// </summary>
    public class PPTQuatavioModule : NinjectModule
    {
        public PPTQuatavioModule() : base() { }
        public override void Load()
        {
            // Set the security protocol to TLS 1.2 which is used to encrypt the requests.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // Both interfaces share one singleton subject, so settings pushed through ISubject
            // reach every subscriber of IObservable, including the two made in this module.
            Bind<ISubject<IDataSourceSettings>, IObservable<IDataSourceSettings>>().To<Subject<IDataSourceSettings>>().InSingletonScope();

            Bind(typeof(ILoggingFactory<>)).To(typeof(LoggingFactory<>));
            var initialSettings = Kernel.Get<IApplicationSettingsRepository>().LoadSettings();
            Kernel.Bind<IApplicationSettings>().ToConstant(initialSettings);

            // Evaluated on each resolve, so a null ProxySettings falls back to a new default
            // ProxyResolverSettings every time.
            Kernel.Rebind<IProxyResolverSettings>().ToMethod(context =>
                initialSettings.ProxySettings ?? new ProxyResolverSettings());

            // Null when no data source matches the selected name; the basic login view is then
            // used until a data source is published.
            var SelectedSettings = initialSettings.DataSources.FirstOrDefault(d => d.Name == initialSettings.SelectedDataSourceName);
            // Keeps the view choice in step with the latest published settings; a null publish
            // leaves the previous selection in place.
            Kernel.Get<IObservable<IDataSourceSettings>>().Subscribe(d =>
            {
                if (d != null)
                {
                    SelectedSettings = d;
                }
            });
            CreateRestClients();
            Bind<IAuthenticationView>().ToMethod(context =>
            {
                // Decided from the data source published most recently, or the one selected at
                // load time.
                if (SelectedSettings != null && SelectedSettings.IsSso)
                {
                    return new SsoAuthView();
                }
                return new BasicAuthView();
            });
            // The add-in's data source reads through whichever repositories the selected data source has bound.
            Bind<Dorrilia.Office.AddIn.Interfaces.IDorriliaDataSource>().To<Dorrilia.PowerPointAddIn.Data.QuatavioDataSource>();
            
            var settingsRepository = Kernel.Get<IApplicationSettingsRepository>();
            FileInfo fileInfo;
            TryGetLog4NetFileInfo(out fileInfo);

            // Global properties that log4net layouts can refer to as AppName and
            // MajorMinorVersion; they are set before Configure runs.
            GlobalContext.Properties["AppName"] = settingsRepository.GetProductName();
            GlobalContext.Properties["MajorMinorVersion"] = settingsRepository.GetProductVersion();

            XmlConfigurator.Configure(fileInfo);            
        }

        internal virtual bool TryGetLog4NetFileInfo(out FileInfo fileInfo)
        {
            try
            {
                var appPath = new Uri(Assembly.GetExecutingAssembly().CodeBase);
                var appFolder = Path.GetDirectoryName(appPath.LocalPath.ToString());
                fileInfo = new FileInfo($"{appFolder}\\log4net.config");
                return fileInfo.Exists;
            }
            catch (Exception)
            {
                fileInfo = null;
                return false;
            }
        }

        /// <summary>
        /// Load calls this once. Each call adds one settings subscription and one logout
        /// subscription, and all of them react to the same publishes.
        /// </summary>
        public void CreateRestClients()
        {
            var selectedDatasourceObs = Kernel.Get<IObservable<IDataSourceSettings>>();


            selectedDatasourceObs.Subscribe(dataSourceSettings =>
            {
                if (dataSourceSettings == null)
                {
                    return;
                }

                IAuthenticationRepository authenticationRepository;
                // The SSO and basic branches differ only in auth server URL, repository type and
                // authenticator. Each branch rebinds the general repository and its specific
                // interface to the same instance.
                if (dataSourceSettings.IsSso)
                {
                    // The proxy is resolved once, when the client is built; the log action
                    // resolves a logger on each message.
                    authenticationRepository = new AuthenticationRepositorySso(
                            CreateRestClient(dataSourceSettings.AuthSsoServer,
                                            s => Kernel.Get<IProxyResolver>().ResolveProxy(s)),
                            new Action<string>(s => Kernel.Get<ILoggingFactory<AuthenticationRepositorySso>>().Create().Info($"AuthenticationRepositorySso: {s}", false)
                                              ));
                    Rebind<IAuthenticationRepository>().ToConstant(authenticationRepository);

                    Rebind<IAuthenticationSsoRepository>().ToConstant((AuthenticationRepositorySso)authenticationRepository);
                    Rebind<IAuthenticator>().To<SSOAuthentication>();
                }
                else
                {
                    authenticationRepository = new AuthenticationRepositoryBasic(
                            CreateRestClient(dataSourceSettings.AuthServer,
                                            s => Kernel.Get<IProxyResolver>().ResolveProxy(s)),
                            new Action<string>(s => Kernel.Get<ILoggingFactory<AuthenticationRepositoryBasic>>().Create().Info($"AuthenticationRepositoryBasic: {s}", false)
                                              ));
                    Rebind<IAuthenticationRepository>().ToConstant(authenticationRepository);

                    Rebind<IAuthenticationBasicRepository>().ToConstant((AuthenticationRepositoryBasic)authenticationRepository);
                    Rebind<IAuthenticator>().To<BasicAuthentication>();
                }

                // Holds the request-forwarding and token subscriptions of every client made for
                // this data source, so that expiry can end them all at once.
                var requestSubscriptions = new CompositeDisposable();
                var allRequestsSubject = new Subject<IRestRequest>();


                var quatavioUrl = dataSourceSettings.FeaturesUrl;
                var quatavioUri = new Uri(new Uri(dataSourceSettings.QuatavioServer), dataSourceSettings.Endpoint);
                var endpoint = quatavioUri.AbsoluteUri;

                var timeouts = Kernel.Get<IAuthenticationTimeoutValueProvider>();
                // The timeout getters are passed as delegates, so the provider is read whenever
                // the refresher asks rather than once here.
                var refresher = new AuthenticationRefresher(authenticationRepository, allRequestsSubject,
                    Kernel.Get<IReactiveMessageQueue>(), timeouts.GetQuatavioTimeout, timeouts.GetRefreshWindow);
                Kernel.Rebind<AuthenticationRefresher>().ToConstant(refresher).InSingletonScope();

                // Disposing the composite stops forwarding and token updates for all clients made
                // so far. Any client the factory creates afterwards has its subscriptions disposed
                // as soon as they are added. The published logout message then triggers the
                // handler at the end of this method.
                refresher.AuthenticationExpired += (() =>
                {
                    
                    // Cancel this subscription.
                    requestSubscriptions.Dispose();
                    Kernel.Get<IReactiveMessageQueue>().Publish<TryLogoutMessage>(default(TryLogoutMessage));
                });

                // Builds a client for a URL whose requests feed the shared subject and whose
                // observed session IDs go to the session manager. All of its subscriptions are
                // kept in requestSubscriptions.
                Func<string, IRestClient> restClientFactory = (url) =>
                {                   
                    var restClient = new ObservableRestClient(CreateRestClient(url, s => Kernel.Get<IProxyResolver>().ResolveProxy(s)));
                    var subscription = restClient.RequestSteam.SubscribeSafe(allRequestsSubject);
                    requestSubscriptions.Add(subscription);
                    // Each client follows the signed-in token (as the Excel add-in's clients do).
                    requestSubscriptions.Add(authenticationRepository.TokenStream.Subscribe(t => { if (t != null) restClient.Authenticate(t); else restClient.UnAuthenticate(); }));
                    var sessionRefresher = new SessionIdRefresher(restClient);
                    sessionRefresher.SessionIDObserved += (s => { Kernel.Get<ISessionManager>().AddSessionId(s); });
                    return restClient;
                };

                // One client for the full endpoint is created at once and shared as IRestClient;
                // the logout handler unauthenticates this instance.
                Rebind<IRestClient>().ToConstant(restClientFactory(endpoint));
                
                // Only WorkspaceClientRepository receives the factory, so clients for other URLs
                // are created through it.
                Rebind<Func<string, IRestClient>>().ToConstant(restClientFactory).WhenInjectedInto<WorkspaceClientRepository>();

                // The URL part is the endpoint with a leading slash: endpoint v1 gives /v1.
                Rebind<WorkspaceClientRepository>().ToSelf().InSingletonScope().WithConstructorArgument("quatavioUrlPart", $"/{dataSourceSettings.Endpoint}");

                Rebind<IUserRepository>().To<UserRepository>().InSingletonScope();

                // Both resolve through the singleton WorkspaceClientRepository, so they share its
                // state, including what the logout handler clears.
                Rebind<IWorkspaceRepository>().ToMethod(context => context.Kernel.Get<WorkspaceClientRepository>());
                Rebind<ClientFactory>().ToMethod(context =>
                    new ClientFactory(context.Kernel.Get<WorkspaceClientRepository>().GetWorkspaceClient));
                

                // Ninject.Extensions.Factory generates an implementation of this interface that
                // creates its results from the kernel.
                Rebind<IQuatavioDataSource>().ToFactory();
                // Rebinding replaces the previous data source's bindings; instances already
                // injected elsewhere keep their old references.
                Rebind<IModelRepository>().To<ModelRepository>().InSingletonScope();
                Rebind<IModuleRepository>().To<ModuleRepository>().InSingletonScope();
                Rebind<IDimensionRepository>().To<DimensionRepository>().InSingletonScope();
                Rebind<ILineItemDimensionMemberRepository>().To<LineItemDimensionMemberRepository>().InSingletonScope();
                Rebind<IDimensionMemberRepository>().To<DimensionMemberRepository>().InSingletonScope();
                Rebind<ILineItemRepository>().To<LineItemRepository>().InSingletonScope();
                Rebind<ICellDataRepository>().To<CellDataRepository>().InSingletonScope();
                Rebind<IViewRepository>().To<ViewRepository>().InSingletonScope();
                Rebind<IPagedWritebackRepository>().To<PagedWritebackRepository>().InSingletonScope();

                GlobalContext.Properties["LogBaseUrl"] = quatavioUri.AbsoluteUri;
                GlobalContext.Properties["LogKey"] = string.Empty;

                Rebind(typeof(ILoggingFactory<>)).To(typeof(LoggingFactory<>));

            });

            //Logout of existing connections if one disappears
            Kernel.Get<IReactiveMessageQueue>().MessageStream<TryLogoutMessage>().Subscribe((m) =>
            {
                // Runs on every TryLogoutMessage, including the one published on expiry, and acts
                // on the currently bound workspace repository and shared client.
                Kernel.Get<WorkspaceClientRepository>().Clear();

                Kernel.Get<IRestClient>().UnAuthenticate();
            });
        }


        /// <summary>
        /// Creates a RestSharp client with its proxy resolved once from the URL, JSON handled by
        /// the Newtonsoft serializer and a client app type header on every request. Each client
        /// gets its own cookie container, so cookies persist across that client's requests but are
        /// not shared with other clients.
        /// </summary>
        private RestClient CreateRestClient(string url, System.Func<string, IWebProxy> proxyFactory)
        {
            var restclient = new RestClient(url) {Proxy = proxyFactory(url)};

            restclient.AddHandler("application/json", NewtonsoftJsonSerializer.Instance);
            restclient.AddDefaultHeader("x-quatavio-client-app-type", "xlsx");
            restclient.CookieContainer = new CookieContainer();

            return restclient;
        }
    }
}
