/*
 * Sets up the Ninject bindings for Quatavio and rebuilds its client stack whenever connection
 * settings change. Load forces TLS 1.2, registers singleton replay subjects for the two kinds of
 * settings and the feature-service singletons, then subscribes to those subjects and to logout
 * messages. Each non-null settings value builds an authentication repository and an
 * AuthenticationRefresher, then rebinds the REST client, the workspace repository and the data
 * repositories for the new server. The shared logging proxy's LogBaseUrl and LogKey properties
 * track the current API path and token, and are cleared on sign-out or logout.
 */
using System;
using System.Net;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Dorrilia.Extensions.ProxyResolver.Interfaces;
using Installer.Helpers;
using Dorrilia.Integrations.Common;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings;
using Dorrilia.Integrations.Common.Settings.Features;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Data.Quatavio;
using Dorrilia.Plugins.Data.Quatavio.RestClients;
using Dorrilia.Plugins.Data.Quatavio.Repositories;
using Dorrilia.Plugins.Data.Quatavio.Serialisation;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Excel.GUI.Data;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using ILoggingProxy = Dorrilia.Plugins.Logging.LoggingProxy.Interfaces.ILoggingProxy;
using Dorrilia.CoreLib.Interfaces;
using Ninject;
using Ninject.Modules;
using Ninject.Extensions.Factory;
using RestSharp;

namespace Dorrilia.Plugins.Excel.GUI.Modules
{
    public class QuatavioModule : NinjectModule
    {
        
        /// <summary>
        /// Created in the constructor so every later handler, including the token callbacks, writes
        /// its LogBaseUrl and LogKey properties through this one proxy.
        /// </summary>
        private readonly ILoggingProxy _loggingProxy;

        public QuatavioModule()        
        {
            _loggingProxy = new LoggingFactory<QuatavioModule>().Create();
        }
        
        public override void Load()
        {
            // Applies process-wide to ServicePointManager connections and runs before any REST
            // client is created.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            
            // Bind single instances
            Bind<ISubject<IDataSourceSettings>, IObservable<IDataSourceSettings>, ReplaySubject<IDataSourceSettings>>()
                .To<ReplaySubject<IDataSourceSettings>>()
                .InSingletonScope();
            
            // One ReplaySubject instance serves all three interfaces, so values pushed before the
            // subscriptions in SetupBindingsFromSubscriptions exist are still replayed to them.
            Bind<ISubject<IEnvironmentSettings>, IObservable<IEnvironmentSettings>, ReplaySubject<IEnvironmentSettings>>()
                .To<ReplaySubject<IEnvironmentSettings>>()
                .InSingletonScope();
            
            // Singleton, so the REST client handed to it at the end of each settings change
            // replaces the one it held before.
            Bind<IFeaturesServiceClientFactory>().To<FeaturesServiceClientFactory>().InSingletonScope();
            Bind<IFeatureServiceRepository>().To<FeatureServiceRepositorySwitcher>().InSingletonScope();
            
            // Must run after the bindings above, because it resolves the settings observables and
            // the message queue from the kernel.
            SetupBindingsFromSubscriptions();
        }

        public void SetupBindingsFromSubscriptions()
        {
            // Update repos when data source is updated
            Kernel
                .Get<IObservable<IDataSourceSettings>>()
                .Subscribe(OnDataSourceChanged);
            
            Kernel
                .Get<IObservable<IEnvironmentSettings>>()
                .Subscribe(OnEnvironmentChanged);

            // Unauthenticate and wipe repos when logout message is observed
            Kernel
                .Get<IReactiveMessageQueue>()
                .MessageStream<TryLogoutMessage>()
                .Subscribe(m =>
                {
                    // Resolves the current bindings at logout time, so it acts on whichever
                    // workspace repository and client the latest settings change registered.
                    Kernel.Get<WorkspaceClientRepository>().Clear();
                    Kernel.Get<IRestClient>().UnAuthenticate();
                    // Clearing both properties keeps log output from carrying the URL or token of
                    // the session being ended.
                    _loggingProxy.TrySetProperty("LogBaseUrl", null);
                    _loggingProxy.TrySetProperty("LogKey", null);
                });
        }
        
        private void OnDataSourceChanged(IDataSourceSettings dataSourceSettings)
        {
            // The replay subjects can carry null, which is ignored rather than tearing down the
            // current bindings.
            if (dataSourceSettings == null)
            {
                return;
            }

            var authRepo = GenerateAuthenticationRepository(dataSourceSettings);
            // Data-source settings supply the server and endpoint separately, and their
            // authentication server is chosen inside GenerateAuthenticationRepository.
            OnDataSourceChanged(authRepo, dataSourceSettings.FeaturesUrl, dataSourceSettings.QuatavioServer, dataSourceSettings.Endpoint);
        }
        
        private void OnEnvironmentChanged(IEnvironmentSettings environmentSettings)
        {
            if (environmentSettings == null)
            {
                return;
            }

            var authRepo = GenerateAuthenticationRepository(environmentSettings);
            // For environment settings, BaseUrl serves both as the authentication server and as
            // the Quatavio server.
            OnDataSourceChanged(authRepo, environmentSettings.FeaturesUrl, environmentSettings.BaseUrl, environmentSettings.QuatavioIngressPath);
        }

        /// <summary>
        /// New authentication method
        /// </summary>
        private IAuthenticationRepository GenerateAuthenticationRepository(IEnvironmentSettings environmentSettings)
        {
            // The log callback uses the AuthenticationRepositorySso logger type and prefix even
            // though this is a universal-login repository.
            var authenticationRepo = new AuthenticationRepositoryUniversalLogin(
                CreateRestClient(environmentSettings.BaseUrl, s => Kernel.Get<IProxyResolver>().ResolveProxy(s)),
                environmentSettings.AuthClientId,
                s => Kernel.Get<ILoggingFactory<AuthenticationRepositorySso>>().Create().Info($"AuthenticationRepositorySso: {s}"));
            
            // Both interfaces resolve to this same instance until the next environment change
            // rebinds them.
            Rebind<IAuthenticationRepository, IAuthenticationRepositoryUniversalLogin>().ToConstant<AuthenticationRepositoryUniversalLogin>(authenticationRepo);
            return authenticationRepo;
        }
        
        /// <summary>
        /// Old authentication method
        /// </summary>
        private IAuthenticationRepository GenerateAuthenticationRepository(IDataSourceSettings dataSourceSettings)
        {
            IAuthenticationRepository authenticationRepo;

            // IsSso picks both the repository type and the server: AuthSsoServer for SSO,
            // AuthServer for basic login.
            if (dataSourceSettings.IsSso)
            {
                authenticationRepo = new AuthenticationRepositorySso(
                    CreateRestClient(dataSourceSettings.AuthSsoServer, s => Kernel.Get<IProxyResolver>().ResolveProxy(s)),
                    s => Kernel.Get<ILoggingFactory<AuthenticationRepositorySso>>().Create().Info($"AuthenticationRepositorySso: {s}"));

                Rebind<IAuthenticationRepository>().ToConstant<IAuthenticationRepository>(authenticationRepo);
                // The cast always succeeds because the instance was created as
                // AuthenticationRepositorySso just above.
                Rebind<IAuthenticationSsoRepository>().ToConstant<AuthenticationRepositorySso>((AuthenticationRepositorySso)authenticationRepo);
            }
            else
            {
                authenticationRepo = new AuthenticationRepositoryBasic(
                    CreateRestClient(dataSourceSettings.AuthServer, s => Kernel.Get<IProxyResolver>().ResolveProxy(s)),
                    s => Kernel.Get<ILoggingFactory<AuthenticationRepositoryBasic>>().Create().Info($"AuthenticationRepositoryBasic: {s}"));

                Rebind<IAuthenticationRepository>().ToConstant<IAuthenticationRepository>(authenticationRepo);
                Rebind<IAuthenticationBasicRepository>().ToConstant<AuthenticationRepositoryBasic>((AuthenticationRepositoryBasic)authenticationRepo);
            }

            return authenticationRepo;
        }

        private void OnDataSourceChanged(IAuthenticationRepository authenticationRepo, string featuresUrl, string quatavioServer, string quatavioEndpoint)
        {
            // Collects the request-stream subscriptions of every client the factory creates, so an
            // authentication expiry can detach them all at once.
            CompositeDisposable requestSubscriptions = new CompositeDisposable();
            
            // Merges requests from all clients into one stream, which the refresher watches.
            Subject<IRestRequest> allRequestsSubject = new Subject<IRestRequest>();
            
            var uri = new Uri(new Uri(quatavioServer), quatavioEndpoint);
            var apiPath = uri.AbsoluteUri;

            _loggingProxy.TrySetProperty("LogBaseUrl", apiPath);
            // Cleared until the token stream delivers a token for the new server.
            _loggingProxy.TrySetProperty("LogKey", null);

            // Ensure singleton responsible for authenticating for session timeouts is updated at the same time as the QUATAVIO client
            var timeouts = Kernel.Get<Dorrilia.Integrations.Common.Settings.Interfaces.IAuthenticationTimeoutValueProvider>();
            // The timeout providers are passed as delegates rather than current values, and the
            // rebind replaces the refresher built for any earlier settings.
            var refresher = new AuthenticationRefresher(authenticationRepo, allRequestsSubject, Kernel.Get<IReactiveMessageQueue>(), timeouts.GetQuatavioTimeout, timeouts.GetRefreshWindow);
            Kernel.Rebind<AuthenticationRefresher>().ToConstant<AuthenticationRefresher>(refresher)
                .InSingletonScope();

            // Stops forwarding requests to this refresher, then publishes TryLogoutMessage, which
            // reaches the logout subscription set up in SetupBindingsFromSubscriptions.
            refresher.AuthenticationExpired += () =>
            {
                requestSubscriptions.Dispose();
                Kernel.Get<IReactiveMessageQueue>().Publish(new TryLogoutMessage());
            };

            // Each call makes a fresh client wired to the token stream, the shared request stream
            // and session-id tracking, so every URL resolved through it behaves alike.
            Func<string, IRestClient> factory = url =>
            {
                // Create Rest client
                var apiClient = CreateRestClient(url, s => Kernel.Get<IProxyResolver>().ResolveProxy(s));

                authenticationRepo.TokenStream.Subscribe(t =>
                {
                    // A null token means signed out, so the client drops its credentials and the
                    // logging properties are cleared.
                    if(t != null)
                    {
                        apiClient.Authenticate(t);
                        _loggingProxy.TrySetProperty("LogBaseUrl", apiPath);
                        _loggingProxy.TrySetProperty("LogKey", t.TokenValue);
                    }
                    else
                    {
                        apiClient.UnAuthenticate();
                        _loggingProxy.TrySetProperty("LogBaseUrl", null);
                        _loggingProxy.TrySetProperty("LogKey", null);
                    }
                });

                var observableClient = new ObservableRestClient(apiClient);
                // SubscribeSafe forwards this client's requests into allRequestsSubject, so the
                // refresher sees activity from every client.
                var disposable = observableClient.RequestSteam.SubscribeSafe(allRequestsSubject);
                
                requestSubscriptions.Add(disposable);
                
                // Session ids seen in this client's traffic are recorded with ISessionManager.
                var sessionRefresher = new SessionIdRefresher(observableClient, new LoggingFactory<SessionIdRefresher>().Create());
                sessionRefresher.SessionIDObserved += (s) =>
                {
                    Kernel.Get<ISessionManager>().AddSessionId(s);
                };

                return observableClient;
            };

            // The factory runs once here, so every IRestClient resolved until the next change is
            // this single client.
            Rebind<IRestClient>().ToConstant(factory(apiPath));

            // Only WorkspaceClientRepository receives the factory, letting it create clients for
            // other URLs with the same wiring.
            Rebind<Func<string, IRestClient>>().ToConstant(factory)
                .WhenInjectedInto<WorkspaceClientRepository>();

            // The endpoint is passed under the constructor parameter name quatavioUrlPart, so
            // renaming that parameter breaks this binding.
            Rebind<WorkspaceClientRepository>()
                .ToSelf()
                .InSingletonScope()
                .WithConstructorArgument("quatavioUrlPart", quatavioEndpoint);

            Rebind<IUserRepository>().To<UserRepository>()
                .InSingletonScope();

            // Resolves to the same singleton as WorkspaceClientRepository instead of a separate
            // instance.
            Rebind<IWorkspaceRepository>()
                .ToMethod(context => context.Kernel.Get<WorkspaceClientRepository>());

            // Cannot be a singleton - multiple instances of each data source are required for each type of QUATAVIO workspace/model
            Rebind<ClientFactory>().ToMethod(context => new ClientFactory(context.Kernel.Get<WorkspaceClientRepository>().GetWorkspaceClient));
            // Ninject's factory extension generates the implementation, so its methods resolve new
            // objects from the kernel on each call.
            Rebind<IQuatavioDataSource>().ToFactory();

            // Can be singletons because each workspace should only have one
            Rebind<IModelRepository>().To<ModelRepository>().InSingletonScope();
            // Singleton scope lasts only until the next settings change, whose rebinds produce new
            // repository instances.
            Rebind<IModuleRepository>().To<ModuleRepository>().InSingletonScope();
            Rebind<IDimensionRepository>().To<DimensionRepository>().InSingletonScope();
            Rebind<ILineItemDimensionMemberRepository>().To<LineItemDimensionMemberRepository>().InSingletonScope();
            Rebind<IDimensionMemberRepository>().To<DimensionMemberRepository>().InSingletonScope();
            Rebind<ILineItemRepository>().To<LineItemRepository>().InSingletonScope();
            Rebind<ICellDataRepository>().To<CellDataRepository>().InSingletonScope();
            Rebind<IViewRepository>().To<ViewRepository>().InSingletonScope();
            Rebind<IPagedWritebackRepository>().To<PagedWritebackRepository>().InSingletonScope();
            
            // The features client comes from the same factory, so it also follows the token stream
            // and feeds the refresher.
            Kernel.Get<IFeaturesServiceClientFactory>()
                .SetRestClient(factory(featuresUrl));
        }

        /// <summary>
        /// Each client resolves its own proxy for its URL and gets a new CookieContainer, so
        /// cookies are not shared between clients.
        /// </summary>
        private RestClient CreateRestClient(string url, Func<string, IWebProxy> proxyFactory)
        {
            var connection = new RestClient(url)
            {
                Proxy = proxyFactory(url)
            };

            connection.AddHandler("application/json", NewtonsoftJsonSerializer.Instance);
            connection.AddDefaultHeader("x-quatavio-client-app-type", "xlsx");

            connection.CookieContainer = new CookieContainer();

            return connection;
        }
    }
}
