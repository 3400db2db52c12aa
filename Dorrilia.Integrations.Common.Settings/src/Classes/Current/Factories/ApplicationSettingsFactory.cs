/*
 * Converts application settings between the serialized V1_1 model and the unversioned
 * IApplicationSettings used at run time, and builds the default settings. Nested parts go to
 * sub-factories: data sources and environments to the two injected factories, and workbook,
 * feature, proxy and timeout settings to static ones. Defaults are generated in the V1_1 shape and
 * then passed through the same load conversion, so new settings and loaded settings reach the
 * application by one path.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces.Current;
using Dorrilia.Integrations.Common.Settings.Models;
using Dorrilia.Integrations.Common.Settings.Models.V1_0;
using Dorrilia.Integrations.Common.Settings.Models.V1_1;
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using WorkbookSettingsFactory = Dorrilia.Integrations.Common.Settings.Classes.V1_0.Factories.WorkbookSettingsFactory_V1_0;
using FeatureSettingsFactory = Dorrilia.Integrations.Common.Settings.Classes.V1_0.Factories.FeatureSettingsFactory_V1_0;
using ProxySettingsFactory = Dorrilia.Integrations.Common.Settings.Classes.V1_0.Factories.ProxySettingsFactory_V1_0;

namespace Dorrilia.Integrations.Common.Settings.Classes.Current.Factories
{
    internal class ApplicationSettingsFactory : ICurrentApplicationSettingsFactory
    {
        /// <summary>
        /// These are the only instance dependencies. Besides converting, they also supply the
        /// default data sources and environments.
        /// </summary>
        private readonly IDataSourceSettingsFactory _dataSourceSettingsFactory;
        private readonly IEnvironmentSettingsFactory _environmentSettingsFactory;

        public ApplicationSettingsFactory(IDataSourceSettingsFactory dataSourceSettingsFactory,
            IEnvironmentSettingsFactory environmentSettingsFactory)
        {
            _dataSourceSettingsFactory = dataSourceSettingsFactory;
            _environmentSettingsFactory = environmentSettingsFactory;
        }

        /// <summary>
        /// Converts the versioned settings to the un-versioned data object that is used by the application.
        /// </summary>
        public IApplicationSettings Create(ApplicationSettings_V1_1 applicationSettings)
        {
            // Each collection is rebuilt as a new list from the projected elements, so the result
            // shares no list instance with the model. A null DataSources, Environments or Features
            // list makes Select throw. A null element is handed to the element factory, and the
            // data source factory returns null for it.
            return new ApplicationSettings
            {
                SettingsVersion = applicationSettings.SettingsVersion,
                WorkbookSettings = WorkbookSettingsFactory.Create(applicationSettings.WorkbookSettings),
                DataSources = new List<IDataSourceSettings>(applicationSettings.DataSources.Select(_dataSourceSettingsFactory.Create)),
                Environments = new List<IEnvironmentSettings>(applicationSettings.Environments.Select(_environmentSettingsFactory.Create)),
                UseUniversalLogin = applicationSettings.UseUniversalLogin,
                SelectedUniversalLoginEnvironment = applicationSettings.SelectedUniversalLoginEnvironment,
                Features = new List<IFeatureSettings>(applicationSettings.Features.Select(FeatureSettingsFactory.Create)),
                QuatavioTimeoutSettings = QuatavioTimeoutSettingsFactory.Create(applicationSettings.QuatavioTimeoutSettings),
                SelectedDataSourceName = applicationSettings.SelectedDataSourceName,
                ProxySettings = applicationSettings.ProxySettings,
                HasWhatsNewNotification = applicationSettings.HasWhatsNewNotification,
            };
        }

        /// <summary>
        /// Converts the un-versioned data structure into the version for serialization.
        /// </summary>
        public ApplicationSettings_V1_1 Create(IApplicationSettings applicationSettings)
        {
            // This mirrors the load conversion, but here ProxySettings goes through
            // ProxySettingsFactory, whereas loading assigns the model's value directly. Data
            // sources are not normalized on the way out, so AuthSsoServer is written back as held
            // in memory.
            return new ApplicationSettings_V1_1
            {
                SettingsVersion = applicationSettings.SettingsVersion,
                WorkbookSettings = WorkbookSettingsFactory.Create(applicationSettings.WorkbookSettings),
                DataSources = new List<DataSourceSettings_V1_1>(applicationSettings.DataSources.Select(_dataSourceSettingsFactory.Create)),
                Environments = new List<EnvironmentSettings_V1_1>(applicationSettings.Environments.Select(_environmentSettingsFactory.Create)),
                UseUniversalLogin = applicationSettings.UseUniversalLogin,
                SelectedUniversalLoginEnvironment = applicationSettings.SelectedUniversalLoginEnvironment,
                Features = new List<FeatureSettings_V1_0>(applicationSettings.Features.Select(FeatureSettingsFactory.Create)),
                QuatavioTimeoutSettings = QuatavioTimeoutSettingsFactory.Create(applicationSettings.QuatavioTimeoutSettings),
                SelectedDataSourceName = applicationSettings.SelectedDataSourceName,
                ProxySettings = ProxySettingsFactory.Create(applicationSettings.ProxySettings),
                HasWhatsNewNotification = applicationSettings.HasWhatsNewNotification,
            };
        }

        /// <summary>
        /// Settings-based toggles find a feature with a case-sensitive == comparison of names, so
        /// these strings must equal the toggle feature names exactly.
        /// </summary>
        private const string DefaultProxyFeatureName = "DefaultProxy";
        private const string ReplaceFormulaOnUpgradeFeatureName = "ReplaceFormulaOnUpgrade";
        private const string WriteBackFeatureName = "WriteBack";
        private const string TenantLoggingFeatureName = "TenantLogging";
        private const string MultiSheetFeatureName = "Multi-Sheet";

        protected internal virtual ApplicationSettings_V1_1 GenerateDefaultAppSettings()
        {
            // The nested DataSources initializer has no new, so it calls Add on the list the V1_1
            // model already holds. That list, and the Environments and Features lists filled
            // below, must therefore already exist on a new model.
            var appSettings = new ApplicationSettings_V1_1
            {
                WorkbookSettings = new WorkbookSettings_V1_0
                {
                    PreserveExcelFormulas = false,
                    PreserveExcelFormatting = false,
                    ApplyDorriliaStyling = true,
                    DisplayConnectionDetails = true,
                    InsertNewMembersOnRefresh = false
                },
                DataSources =
                {
                    _dataSourceSettingsFactory.GenerateDefaultDataSourceSettings(),
                    _dataSourceSettingsFactory.GenerateDefaultGcpDataSourceSettings(),
                    _dataSourceSettingsFactory.GenerateDefaultAwsDataSourceSettings(),
                }
            };
            // The first data source added above, named Default, becomes the selected one, so
            // reordering the three calls changes the selection.
            appSettings.SelectedDataSourceName = appSettings.DataSources.FirstOrDefault()?.Name;

            appSettings.Environments.AddRange(_environmentSettingsFactory.GenerateDefaultEnvironmentSettings());
            appSettings.UseUniversalLogin = false;
            // This is null if the environment factory returns no environments.
            appSettings.SelectedUniversalLoginEnvironment = appSettings.Environments.FirstOrDefault()?.Name;

            // Only the features listed here exist in new settings. A toggle whose name is not
            // listed gets its default value from the settings-based provider.
            appSettings.Features.Add(new FeatureSettings_V1_0 { Name = DefaultProxyFeatureName, IsEnabled = false });
            appSettings.Features.Add(new FeatureSettings_V1_0 { Name = ReplaceFormulaOnUpgradeFeatureName, IsEnabled = false });
            appSettings.Features.Add(new FeatureSettings_V1_0 { Name = WriteBackFeatureName, IsEnabled = true });
            appSettings.Features.Add(new FeatureSettings_V1_0 { Name = TenantLoggingFeatureName, IsEnabled = true });
            appSettings.Features.Add(new FeatureSettings_V1_0 { Name = MultiSheetFeatureName, IsEnabled = true });

            appSettings.HasWhatsNewNotification = true;

            return appSettings;
        }

        /// <summary>
        /// Defaults are built as the V1_1 model and converted with Create, so they get the same
        /// load-side handling as a file. For example, the empty AuthSsoServer goes through
        /// BuildFrontDoor and comes out as string.Empty.
        /// </summary>
        IApplicationSettings IApplicationSettingsFactory.GenerateDefaultSettings() => Create(GenerateDefaultAppSettings());
    }
}
