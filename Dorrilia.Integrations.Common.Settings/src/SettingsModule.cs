/*
 * Registers the settings subsystem with Ninject: interface-to-class bindings for file access,
 * per-version serializers and upgraders, factories, the repository and feature providers. Both the
 * version detector and the repository receive the executing assembly's version, so the settings
 * file they locate follows this library's own version. The repository and the boolean feature
 * toggle provider are singletons, and every other binding creates a new instance per resolution.
 */
using System.Reflection;
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Classes;
using Dorrilia.Integrations.Common.Settings.Classes.Current.Factories;
using Dorrilia.Integrations.Common.Settings.Classes.Legacy;
using Dorrilia.Integrations.Common.Settings.Classes.V1_0;
using Dorrilia.Integrations.Common.Settings.Classes.V1_0.Factories;
using Dorrilia.Integrations.Common.Settings.Classes.V1_1;
using Dorrilia.Integrations.Common.Settings.Features;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces.Current;
using Dorrilia.Integrations.Common.Settings.Interfaces.Legacy;
using Dorrilia.Integrations.Common.Settings.Interfaces.V1_0;
using Dorrilia.Integrations.Common.Settings.Interfaces.V1_1;
using Dorrilia.Integrations.Common.Settings.Models;
using Dorrilia.Integrations.Common.Settings.Repositories;
using Ninject.Modules;

namespace Dorrilia.Integrations.Common.Settings
{
    public class SettingsModule : NinjectModule
    {
        /// <summary>
        /// Stored only for the version detector binding in Load.
        /// </summary>
        private readonly string applicationName;

        /// <summary>
        /// The application name picks the settings folder (the PowerPoint add-in passes its own).
        /// </summary>
        public SettingsModule(string applicationName = @"ExcelAddIn")
        {
            this.applicationName = applicationName;
        }

        public override void Load()
        {
            Bind<IFileIoProxy>().To<FileIoProxy>();
            Bind<IApplicationSettingsDeserializer_Legacy>().To<ApplicationSettingsDeserializer_Legacy>();
            Bind<IDataSourceSettingsFactory_V1_0>().To<DataSourceSettingsFactory_V1_0>();
            Bind<IApplicationSettingsSerializerProxy_V1_0>().To<ApplicationSettingsSerializerProxy_V1_0>();
            Bind<IApplicationSettingsUpgrader_V1_0>().To<ApplicationSettingsUpgrader_V1_0>();
            Bind<IApplicationSettingsSerializerProxy_V1_1>().To<ApplicationSettingsSerializerProxy_V1_1>();
            Bind<IApplicationSettingsUpgrader_V1_1>().To<ApplicationSettingsUpgrader_V1_1>();
            Bind<IDataSourceSettingsUpgrader_V1_1>().To<DataSourceSettingsUpgrader_V1_1>();
            Bind<ICurrentApplicationSettingsSerializerProxy>().To<CurrentApplicationSettingsSerializerProxy>();
            Bind<IDataSourceSettingsFactory>().To<DataSourceSettingsFactory>();
            Bind<IEnvironmentSettingsFactory>().To<EnvironmentSettingsFactory>();
            // A single ApplicationSettingsFactory binding serves both interfaces. With no scope
            // set, each resolution still creates its own instance.
            Bind<ICurrentApplicationSettingsFactory, IApplicationSettingsFactory>().To<ApplicationSettingsFactory>();
            Bind<IApplicationSettingsUpgrader>().To<ApplicationSettingsUpgrader>();
            // Ninject matches constructor arguments by parameter name, so renaming these
            // parameters in ApplicationSettingsVersionDetector makes resolution fail.
            Bind<IApplicationSettingsVersionDetector>().To<ApplicationSettingsVersionDetector>()
                .WithConstructorArgument(@"applicationName", applicationName)
                .WithConstructorArgument(@"currentVersion", Assembly.GetExecutingAssembly().GetName().Version);
            // As a singleton, one repository is shared by every consumer, along with the logger it
            // sets. Its settings are still reread from disk on each operation.
            Bind<IApplicationSettingsRepository>().To<ApplicationSettingsRepository>()
                .InSingletonScope()
                .WithConstructorArgument(@"applicationVersion", Assembly.GetExecutingAssembly().GetName().Version);
            Bind<ISettingsFeatureToggleValueProvider>().To<SettingsFeatureToggleValueProvider>();
            Bind<IWhatsNewNotificationProvider>().To<WhatsNewNotificationProvider>();
            // Also a singleton, unlike the other providers bound here.
            Bind<IFeatureServiceToggleValueProvider<bool>>().To<BooleanFeatureServiceToggleValueProvider>()
                .InSingletonScope();
            Bind<IAuthenticationTimeoutValueProvider>().To<AuthenticationTimeoutValueProvider>();
            Bind<IDataSourceHelper>().To<DataSourceHelper>();
        }
    }
}
