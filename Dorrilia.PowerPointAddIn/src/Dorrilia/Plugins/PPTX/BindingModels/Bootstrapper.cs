/*
 * Builds the Ninject kernel for the PowerPoint add-in and drives startup on a WPF dispatcher. The
 * constructor points ReactiveUI's main-thread scheduler at that dispatcher. Initialise then
 * creates the kernel, hooks log4net reconfiguration to user and data-source changes, publishes the
 * shared SingletonsProvider, pushes the saved selected data source and routes message-box requests
 * from the queue onto the UI thread. The kernel and application view model are kept for the
 * getters and for shutdown.
 */
using Dorrilia.CoreLib;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Extensions.ProxyResolver;
using Dorrilia.Integrations.Common.Messages;
using Dorrilia.Integrations.Common.Ninject;
using Dorrilia.Integrations.Common.Settings;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Plugins.Business.Models;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Excel.GUI.Models;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.PPTX.BindingModels.Interfaces;
using Dorrilia.PowerPointAddIn;
using Dorrilia.PowerPointAddIn.BindingModules;
using Dorrilia.WPF.UI.Classes;
using DorriliaMessageBox = Dorrilia.Office.AddIn.Classes.DorriliaMessageBox;
using log4net;
using log4net.Config;
using Ninject;
using ReactiveUI;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Threading;

namespace Dorrilia.Plugins.PPTX.BindingModels
{
    public class Bootstrapper : IBootstrapper
    {
        private readonly Dispatcher _dispatcher;
        private readonly IScheduler _scheduler;
        private ApplicationViewModel _appController;
        private StandardKernel _kernel;
                
        public Bootstrapper(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            // Sets ReactiveUI's global main-thread scheduler, so every
            // ObserveOn(RxApp.MainThreadScheduler), including the message-box route below,
            // marshals onto this dispatcher's thread.
            RxApp.MainThreadScheduler = new DispatcherScheduler(dispatcher);
            _scheduler = RxApp.MainThreadScheduler;
            Initialise();
            
        }

        /// <summary>
        /// Runs once per process in practice: a second run would set SingletonsProvider.Instance
        /// again, which throws.
        /// </summary>
        public void Initialise()
        {
            // Order matters: the kernel must exist before anything resolves from it, the logging
            // subscription is attached before the selected data source is pushed, and the
            // message-box route reads MessageQueueSingleton.Queue, which only InitializeSingletons
            // fills.
            RegisterModules();
            InitialiseLoggingSubscriptions();
            InitializeSingletons(_kernel);
            RegisterMessageSubscriptions();
        }
                                       
        private void InitializeSingletons(IKernel kernel)
        {

            _kernel.Bind<Dispatcher>().ToConstant(_dispatcher);
            _kernel.Bind<IScheduler>().ToConstant(_scheduler);

            var settingsRepo = _kernel.Get<IApplicationSettingsRepository>();
            var initialSettings = settingsRepo.LoadSettings();

            SingletonsProvider.Instance = new SingletonsProvider(
                _scheduler,
                kernel.Get<IReactiveMessageQueue>(),
                this);
                        
            // Kept so BeginShutdown can dispose it.
            _appController = _kernel.Get<ApplicationViewModel>();

            var dataSourceSubject = _kernel.Get<ISubject<IDataSourceSettings>>();

            var selected = initialSettings.DataSources.FirstOrDefault(
                d => d.Name == initialSettings.SelectedDataSourceName
                );

            // Pushes null when no saved data source matches SelectedDataSourceName.
            dataSourceSubject.OnNext(selected);
        
            // Resolved only for what its construction does; the instance is discarded.
            _ = _kernel.Get<IApplicationVersionChecker>();
        }

        public void BeginShutdown() 
        {
            _appController.Dispose();
        }
                      
        public void RegisterModules()
        {
            // Each call replaces the kernel with a fresh one built from these modules.
            _kernel = new StandardKernel(
                new CoreLibModule(),
                new Dorrilia.Plugins.Logging.LoggingProxy.Ninject.LoggingProxyModule(),
                new SettingsModule("PowerPointAddin"),
                new IntegrationsCommonModule(),
                new ProxyResolverModule(),
                new PPTQuatavioModule(),
                new NinjectBindings());
        }
                
        [SuppressMessage(
            "Usage",
            "RCS1046:Asynchronous method name should end with 'Async'.",
            Justification = "Reactive Subscriptions")]
        public void RegisterMessageSubscriptions()
        {
            // The subscription is never disposed, so it lasts as long as the queue.
            MessageQueueSingleton.Queue.MessageStream<ShowDorriliaMessageBoxMessage>()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(m =>
                {
                    DorriliaMessageBox.Show(m.Message);
                });
        }
        
        /// <summary>
        /// Initialise the logging settings.
        /// </summary>
        public void InitialiseLoggingSubscriptions()
        {
            // When the user or the data source changes, update the log4net configuration.
            var dataSourceSubject = _kernel.Get<ISubject<IDataSourceSettings>>();
            var userSubject = _kernel.Get<ISubject<User>>();
            // Emits only after both subjects have produced a value, then on every later change of
            // either, paired with the latest value of the other.
            var combined = userSubject.CombineLatest(dataSourceSubject, (user, dataSourceSettings) => new
            {
                User = user,
                DataSourceSettings = dataSourceSettings
            });

            // Captured by the callback across emissions so each new combination can drop the
            // previous token subscription.
            IDisposable tokenDisposable = null;
            combined.Subscribe(o =>
            {
                // Without the config file the whole update is skipped, including disposal of the
                // previous token subscription.
                if (!TryGetLog4NetFileInfo(out var file))
                    return;

                tokenDisposable?.Dispose();

                // Throws on a relative server address; with no data source, for example when no
                // saved data source matched, remote logging is left unset.
                Uri endPointUri = null;
                if (o.DataSourceSettings != null)
                {
                    var serverUri = new Uri(o.DataSourceSettings.QuatavioServer);
                    endPointUri = new Uri(serverUri, o.DataSourceSettings.Endpoint);
                }

                var settingsRepo = _kernel.Get<IApplicationSettingsRepository>();


                if (o.User != null && endPointUri != null)
                {
                    var authRepo = _kernel.Get<IAuthenticationRepository>();

                    // Each new token rewrites LogKey until this subscription is replaced.
                    tokenDisposable = authRepo.TokenStream.Subscribe(token =>
                    {
                        GlobalContext.Properties["LogKey"] = token.TokenValue;
                    });

                    GlobalContext.Properties["LogBaseUrl"] = endPointUri.AbsoluteUri;

                    // Constructed for its constructor's effect only; the object is not kept.
                    new QuatavioLoggingSetter(authRepo, new BehaviorSubject<string>(endPointUri.AbsoluteUri));
                    // The parameterless overload reads the application's config file; the
                    // log4net.config file applied below comes after it.
                    XmlConfigurator.Configure();
                }
                else
                {
                    // Clears the remote values so ones from an earlier user or endpoint do not
                    // linger.
                    GlobalContext.Properties["LogKey"] = string.Empty;
                    GlobalContext.Properties["LogBaseUrl"] = null;
                }
                // Set in both branches before the file configuration is applied.
                GlobalContext.Properties["AppName"] = settingsRepo.GetProductName();
                GlobalContext.Properties["MajorMinorVersion"] = _kernel.Get<IApplicationSettingsRepository>().GetProductVersion();
                XmlConfigurator.Configure(file);

            });
        }

        internal virtual bool TryGetLog4NetFileInfo(out FileInfo fileInfo)
        {
            try
            {
                var uri = new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                var path = Path.GetDirectoryName(uri.LocalPath.ToString());
                fileInfo = new FileInfo($@"{path}\log4net.config");
                // Returns false for a missing file while still handing back the FileInfo; any
                // exception instead yields false with null.
                return fileInfo.Exists;
            }
            catch (Exception)
            {
                fileInfo = null;
                return false;
            }
        }

        /// <summary>
        /// Filthy set of getter for things that need to be rendered at startup so the Instance Constructor can be called 
        /// </summary>
        /// <returns>A read IApplicationSettings as per the connected logon</returns>

        public IApplicationSettings GetApplicationSettings()
        {
            // Resolved from the kernel on each call, so instance lifetime follows its binding.
            return _kernel.Get<IApplicationSettings>();
        }

        public ApplicationViewModel GetApplicationViewModel()
        {
            // Resolves anew rather than returning the stored controller; it is the same object
            // only if the binding makes it a singleton.
            return _kernel.Get<ApplicationViewModel>();
        }

        public StandardKernel GetKernel() 
        {
            return _kernel;
        }
    }
}
