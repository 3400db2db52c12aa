/*
 * Starts up and shuts down the Excel add-in's services. The constructor makes the WPF dispatcher
 * the Rx main-thread scheduler. Initialise must then run its four steps in order. RegisterModules
 * creates the Ninject kernel, and InitializeLogging reads product settings from it.
 * InitializeSingletons binds the dispatcher, schedulers and loaded settings, publishes the
 * selected environment or data source, builds the ribbon and resolves the controllers.
 * RegisterMessageSubscriptions then uses the message queue that step stored. BeginShutdown
 * disposes kernel singletons, the app controller and the Excel connection, which exist only after
 * Initialise.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Windows.Threading;
using Dorrilia.CoreLib;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Extensions.ProxyResolver;
using Dorrilia.Extensions.ProxyResolver.Interfaces;
using Dorrilia.Extensions.ProxyResolver.Resolvers;
using Dorrilia.Integrations.Authentication.UI;
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Messages;
using Dorrilia.Integrations.Common.Settings;
using Dorrilia.Integrations.Common.Settings.Features;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Controllers;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Ribbon;
using Dorrilia.Plugins.Excel.GUI.Models;
using Dorrilia.Plugins.Excel.GUI.Modules;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.Logging.LoggingProxy.Classes;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using ILoggingProxy = Dorrilia.Plugins.Logging.LoggingProxy.Interfaces.ILoggingProxy;
using Dorrilia.Spreadsheet.Excel;
using Dorrilia.Spreadsheet.Excel.Connection;
using Dorrilia.Spreadsheet.Excel.Interfaces;
using Ninject;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Modules
{
    public class Bootstrapper : IBootstrapper
    {
        /// <summary>
        /// Captured in the constructor and bound into the kernel as constants in
        /// InitializeSingletons, so every component resolved later shares this dispatcher and these
        /// schedulers.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        private readonly ITaskScheduler _dispatcherTaskScheduler;
        private readonly IScheduler _scheduler;

        /// <summary>
        /// _appController and _excelConnection are set by InitializeSingletons and disposed in
        /// BeginShutdown.
        /// </summary>
        private AppController _appController;

        private IExcelConnection _excelConnection;
        /// <summary>
        /// Resolved from the kernel in InitializeSingletons; RegisterMessageSubscriptions needs it
        /// to be set.
        /// </summary>
        private IReactiveMessageQueue _messageQueue;
        private StandardKernel _kernel;
        private ILoggingProxy _loggingProxy;

        public Bootstrapper(Dispatcher dispatcher)
        {
            try
            {
                this._dispatcher = dispatcher;
                var dispatcherScheduler = new DispatcherScheduler(dispatcher);
                this._dispatcherTaskScheduler = new DispatcherTaskScheduler(this._dispatcher, dispatcherScheduler);
                // Replaces ReactiveUI's process-wide main-thread scheduler, so every
                // ObserveOn(RxApp.MainThreadScheduler) marshals to this dispatcher; _scheduler
                // then reads back that same instance.
                RxApp.MainThreadScheduler = dispatcherScheduler;
                this._scheduler = RxApp.MainThreadScheduler;
            }
            catch (Exception e)
            {
                // Writes the failure to the console and rethrows, because no logger exists at this
                // point.
                Console.WriteLine(e);
                throw;
            }
        }

        public void Initialise()
        {
            RegisterModules();
            InitializeLogging();
            InitializeSingletons(_kernel);
            RegisterMessageSubscriptions();
        }

        private void InitializeLogging()
        {
            try
            {
                // The out parameter is assigned even when the file is absent, so the message can
                // still report the path that was searched.
                if (!TryGetLog4NetFileInfo(out var file))
                {
                    throw new Exception($"Error Finding Log4Net Config File {file.FullName}");
                }

                // The logger is created and tagged with the product name and version before
                // log4net is configured from the file.
                _loggingProxy = new LoggingFactory<Bootstrapper>().Create();
                var settingsRepository = _kernel.Get<IApplicationSettingsRepository>();
                _loggingProxy.TrySetProperty("AppName", settingsRepository.GetProductName());
                _loggingProxy.TrySetProperty("MajorMinorVersion", settingsRepository.GetProductVersion());

                Log4NetConfigurator.Configure(file);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        private void InitializeSingletons(IKernel kernel)
        {
            try
            {
                kernel.Bind<Dispatcher>().ToConstant(_dispatcher);
                kernel.Bind<IScheduler>().ToConstant(_scheduler);
                kernel.Bind<ITaskScheduler>().ToConstant(_dispatcherTaskScheduler);

                var settingsRepository = kernel.Get<IApplicationSettingsRepository>();
                var initialSettings = settingsRepository.LoadSettings();

                // The settings loaded here become the one IApplicationSettings instance for all
                // later resolutions.
                kernel.Bind<IApplicationSettings>()
                    .ToConstant(initialSettings);
                
                if (initialSettings.ProxySettings != null)
                {
                    // Rebind replaces what the modules registered for the proxy settings and
                    // resolver; with no proxy settings, the module bindings stay in force.
                    kernel.Rebind<IProxyResolverSettings>().ToConstant(initialSettings.ProxySettings);
                    kernel.Rebind<IProxyResolver>().To<WebProxyResolver>().InSingletonScope();
                }

                _messageQueue = kernel.Get<IReactiveMessageQueue>();

                // Stored in a static property, so these shared objects can be reached without
                // going through the kernel.
                SingletonsProvider.Instance = new SingletonsProvider(_scheduler, _messageQueue, kernel.Get<IRibbonAdapter>(), this,
                    kernel.Get<IUpdatesController>());

                // Seeds the subject with the selected environment or data source, matched by name;
                // FirstOrDefault pushes null when no entry carries that name.
                if (initialSettings.UseUniversalLogin)
                {
                    kernel.Get<ISubject<IEnvironmentSettings>>().OnNext(initialSettings.Environments
                        .FirstOrDefault(e => e.Name == initialSettings.SelectedUniversalLoginEnvironment));
                }
                else
                {
                    kernel.Get<ISubject<IDataSourceSettings>>().OnNext(initialSettings.DataSources
                        .FirstOrDefault(d => d.Name == initialSettings.SelectedDataSourceName));
                }

#pragma warning disable 168
                // Building the ribbon and resolving each of the following from the kernel
                // constructs them during start-up, so their constructors run now.
                kernel.Get<RibbonBuilder>().Build();
                var viewFactory = kernel.Get<IViewFactory>();
                var dialogWindowFactory = kernel.Get<Dorrilia.Core.WPF.UI.Interfaces.IDialogWindowFactory>();

                this._appController = kernel.Get<AppController>();

                this._excelConnection = kernel.Get<IExcelConnection>();

                var tracker = kernel.Get<IWindowTracker>();

                var validator = kernel.Get<WorkbookConnectionValidator>();

                var connectedWorkbooksRepo = kernel.Get<IConnectedWorkbooksRepository>();
                var writeBackController = kernel.Get<IWriteBackController>();

                var changesController = kernel.Get<IChangesController>();

                var emailService = kernel.Get<IDorriliaEmailSender>();

                var updatesController = kernel.Get<IUpdatesController>();

                var featuresRepo = kernel.Get<IFeatureServiceRepository>();

                var versionCheckingService = kernel.Get<IApplicationVersionChecker>();
                var frontDoorDeprecationController = kernel.Get<FrontDoorDeprecationController>();
#pragma warning restore 168
            }
            catch (Exception e)
            {
                // The null-conditional call covers a failure that happens before a logger exists.
                this._loggingProxy?.Error($"Bootstrapper InitializeSingletons threw and exception {e.Message}", e);
                throw;
            }
        }

        public void BeginShutdown()
        {
            // Kernel singletons are disposed first, then the app controller, then the Excel
            // connection.
            ExcelModule.TryDisposeSingletons(_kernel);
            this._appController.Dispose();
            this._excelConnection.Dispose();
        }

        public void RegisterModules()
        {
            // Must run before InitializeLogging and InitializeSingletons, because both read
            // _kernel and every binding they use comes from these modules.
            _kernel = new StandardKernel(
                new CoreLibModule(),
                new ExcelModule(),
                new ConnectionModule(),
                new Dorrilia.Plugins.Logging.LoggingProxy.Ninject.LoggingProxyModule(),
                new SettingsModule(),
                new Module(),
                new ProxyResolverModule(),
                new QuatavioModule(),
                new Dorrilia.Integrations.Common.Ninject.IntegrationsCommonModule(),
                new Dorrilia.Core.WPF.UI.WpfModule(),
                new Integrations.Authentication.UI.Module()
            );
        }

        public void RegisterMessageSubscriptions()
        {
            // ObserveOn moves each message box onto the dispatcher thread, whatever thread
            // published the message.
            _messageQueue
                .MessageStream<ShowDorriliaMessageBoxMessage>()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(m =>
                {
                    DorriliaMessageBox.Show(null, m.Message);
                });
        }

        internal bool TryGetLog4NetFileInfo(out FileInfo fileInfo)
        {
            // Looks for log4net.config in the executing assembly's directory, not in the current
            // working directory.
            var path = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName;
            fileInfo = new FileInfo($@"{path}\log4net.config");
            return fileInfo.Exists;
        }
    }
}
