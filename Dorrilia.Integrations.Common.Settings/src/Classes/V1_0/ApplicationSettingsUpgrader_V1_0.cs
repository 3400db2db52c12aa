/*
 * Converts legacy application settings into version 1.0 settings. TryUpgrade starts from
 * GenerateDefaultAppSettings and copies the workbook flags. It then folds the legacy DefaultBasic
 * and DefaultSSO sources into one source named Default. Finally it overlays each legacy data
 * source and feature onto the defaults by name, appending any the defaults lack. SSO sign-in
 * addresses are rebuilt from the old AuthServer and FriendlyName as
 * AuthServer/frontdoor/saml/FriendlyName?svcId=auth. The legacy object passed in is modified along
 * the way, since sources in its list are renamed and removed.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces.V1_0;
using Dorrilia.Integrations.Common.Settings.Models.Legacy;
using Dorrilia.Integrations.Common.Settings.Models.V1_0;
using Ninject;

namespace Dorrilia.Integrations.Common.Settings.Classes.V1_0
{
    internal class ApplicationSettingsUpgrader_V1_0 : IApplicationSettingsUpgrader_V1_0
    {
        private readonly IDataSourceSettingsFactory_V1_0 _dataSourceSettingsFactory;

        // Names used 3.4/4.0
        private static readonly string DataSourceName_v_3_4_Basic = "DefaultBasic";
        /// <summary>
        /// Names are compared with ==, which is ordinal and case-sensitive, so a source named
        /// defaultbasic is not treated as a legacy default.
        /// </summary>
        private static readonly string DataSourceName_v_3_4_SSO = "DefaultSSO";

        // Names only used/allowed in 4.0
        private static readonly string DataSourceName_v_4_0_Default = "Default";

        // Names used that users should not be allowed to change
        private static readonly List<string> ReadonlyDataSourceNames = new List<string>
            {DataSourceName_v_3_4_Basic, DataSourceName_v_3_4_SSO, DataSourceName_v_4_0_Default};

        // Names used that are from 3.4/ 4.0 that will be merged on upgrade
        private static readonly List<string> LegacyDefaultDataSourceNames = new List<string>
            {DataSourceName_v_3_4_Basic, DataSourceName_v_3_4_SSO};

        // Stored feature settings
        private const string DefaultProxyFeatureName = "DefaultProxy";
        /// <summary>
        /// These names are the keys TryUpgrade uses to match legacy features against the defaults.
        /// If one is renamed, a stored legacy feature with the old name is appended as an extra
        /// entry instead of overriding the default.
        /// </summary>
        private const string ReplaceFormulaOnUpgradeFeatureName = "ReplaceFormulaOnUpgrade";
        private const string WriteBackFeatureName = "WriteBack";
        private const string TenantLoggingFeatureName = "TenantLogging";
        private const string MultiSheetFeatureName = "Multi-Sheet";

        /// <summary>
        /// The factory supplies both the built-in data sources and the feature-service address
        /// derived for each migrated source.
        /// </summary>
        public ApplicationSettingsUpgrader_V1_0(IDataSourceSettingsFactory_V1_0 dataSourceSettingsFactory)
        {
            _dataSourceSettingsFactory = dataSourceSettingsFactory;
        }

        /// <summary>
        /// If upgrading from 3.4, one data source for default basic auth will be made, and data source for default sso will be removed
        /// </summary>
        /// <param name="previous"></param>
        /// <param name="current"></param>
        /// <returns></returns>
        public bool TryUpgrade(ApplicationSettings_Legacy previous, out ApplicationSettings_V1_0 current)
        {
            // With the base implementation the result already holds the Default, Other and AST
            // sources and five features. Later steps mostly overwrite matching entries rather than
            // create them.
            current = GenerateDefaultAppSettings();

            // Workbook Settings
            current.WorkbookSettings.ApplyDorriliaStyling = previous.WorkbookSettings.ApplyDorriliaStyling;
            current.WorkbookSettings.DisplayConnectionDetails = previous.WorkbookSettings.DisplayConnectionDetails;
            current.WorkbookSettings.InsertNewMembersOnRefresh = previous.WorkbookSettings.InsertNewMembersOnRefresh;
            current.WorkbookSettings.PreserveExcelFormatting = previous.WorkbookSettings.PreserveExcelFormatting;
            current.WorkbookSettings.PreserveExcelFormulas = previous.WorkbookSettings.PreserveExcelFormulas;

            // process sources differently when coming from 3.4 or 4.0
            //  - 3.4/4.0 migrations, sources are named DefaultBasic and DefaultSSO - need to migrate to "Default"
            //  - 4.0, most likely other names as display names in the BE were customizable
            var selectedSourceName = previous.SelectedDataSourceName;

            // find default and sso data sources
            var defaultDataSource3_4 = previous.DataSources.FindIndex(x => x.Name == DataSourceName_v_3_4_Basic);
            // FindIndex returns -1 when a name is absent, and only the first match when a name
            // repeats. Both indexes are taken before any removal below.
            var defaultSsoDataSource3_4 = previous.DataSources.FindIndex(x => x.Name == DataSourceName_v_3_4_SSO);

            // Proxy settings
            var foundProxySettings = false;
            var defaultBasicProxyServerStr = "";
            var defaultSsoProxyServerStr = "";
            // These carry the merged Default source's values from the merge step to the mapping
            // loop, which applies them.
            var selectedDataSourceWasSso = false;

            // merge DefaultBasic and DefaultSSO into Default
            if (defaultDataSource3_4 > -1 && defaultSsoDataSource3_4 > -1)
            {
                // References are taken before RemoveAt, because removing the SSO entry can shift
                // the basic entry's index.
                var defaultBasicStgs = previous.DataSources[defaultDataSource3_4];
                var defaultSsoStgs = previous.DataSources[defaultSsoDataSource3_4];

                // basic and sso servers are the same, the 1 is stored in AuthServer
                defaultBasicProxyServerStr = defaultBasicStgs.AuthServer;
                defaultSsoProxyServerStr = defaultSsoStgs.AuthServer + "/frontdoor/saml/" + defaultSsoStgs.FriendlyName + "?svcId=auth";
                selectedDataSourceWasSso = selectedSourceName == DataSourceName_v_3_4_SSO; // selected source needs to be updated depending on previous 'mode' they were in

                defaultBasicStgs.Name = DataSourceName_v_4_0_Default;
                // Only the basic entry survives, now named Default, so the loop below sees a
                // single Default source and applies both captured addresses to it.
                previous.DataSources.RemoveAt(defaultSsoDataSource3_4);
                
                foundProxySettings = true;
            }
            else
            {
                // When only one legacy default exists it is just renamed. foundProxySettings stays
                // false, so its own AuthServer and IsSso are mapped like any other source.
                if (defaultDataSource3_4 > -1)
                {
                    previous.DataSources[defaultDataSource3_4].Name = DataSourceName_v_4_0_Default;
                }

                if (defaultSsoDataSource3_4 > -1)
                {
                    previous.DataSources[defaultSsoDataSource3_4].Name = DataSourceName_v_4_0_Default;
                }
            }

            // The selection follows the rename: a user who had DefaultBasic or DefaultSSO selected
            // now has Default selected. A null or any other name passes through unchanged.
            if (LegacyDefaultDataSourceNames.Contains(selectedSourceName))
            {
                selectedSourceName = DataSourceName_v_4_0_Default;
            }

            // Map old data source settings to new data source settings
            current.SelectedDataSourceName = selectedSourceName;
            foreach (var previousDataSource in previous.DataSources)
            {
                // Sources are matched on their current name, so a renamed legacy default overlays
                // the generated Default entry instead of being added beside it.
                var currentDataSource = current.DataSources.FirstOrDefault(d => d.Name == previousDataSource.Name);
                if (currentDataSource != null)
                {
                    // Start off with whatever we are using, 3.4 will have DefaultProxy and DefaultSSSO templates defaults
                    currentDataSource.IsSso = previousDataSource.IsSso;
                    currentDataSource.QuatavioServer = previousDataSource.QuatavioServer;
                    // For SSO sources the old QuatavioServer becomes the auth server. The old
                    // AuthServer is used only to build the SAML address.
                    currentDataSource.AuthServer = previousDataSource.IsSso ? previousDataSource.QuatavioServer : previousDataSource.AuthServer;
                    currentDataSource.AuthSsoServer = previousDataSource.IsSso ? previousDataSource.AuthServer + "/frontdoor/saml/" + previousDataSource.FriendlyName + "?svcId=auth" : "";
                    currentDataSource.PasswordResetUrl = previousDataSource.PasswordResetUrl;
                    currentDataSource.Endpoint = previousDataSource.Endpoint;
                    // True for Default and the two legacy default names, false for any other
                    // source name.
                    currentDataSource.IsReadOnly = ReadonlyDataSourceNames.Contains(previousDataSource.Name);
                    currentDataSource.FeaturesUrl = _dataSourceSettingsFactory.GetFeatureServiceUri(previousDataSource.QuatavioServer);

                    // For the merged Default source the values just mapped are replaced. IsSso
                    // follows which legacy source was selected, and the two auth addresses come
                    // from the basic and SSO entries captured above.
                    if (previousDataSource.Name == DataSourceName_v_4_0_Default && foundProxySettings)
                    {
                        currentDataSource.IsSso = selectedDataSourceWasSso;
                        currentDataSource.AuthServer = defaultBasicProxyServerStr;
                        currentDataSource.AuthSsoServer = defaultSsoProxyServerStr;
                    }
                }
                else
                {
                    // Reached only when the generated defaults have no entry named Default, for
                    // example when GenerateDefaultAppSettings is overridden. It adds the merged
                    // source with the same values the matched branch would set.
                    if (previousDataSource.Name == DataSourceName_v_4_0_Default && foundProxySettings)
                    {
                        current.DataSources.Add(new DataSourceSettings_V1_0()
                        {
                            Name = previousDataSource.Name,
                            IsSso = selectedDataSourceWasSso,
                            QuatavioServer = previousDataSource.QuatavioServer,
                            AuthServer = defaultBasicProxyServerStr,
                            AuthSsoServer = defaultSsoProxyServerStr,
                            PasswordResetUrl = previousDataSource.PasswordResetUrl,
                            Endpoint = previousDataSource.Endpoint,
                            IsReadOnly = ReadonlyDataSourceNames.Contains(previousDataSource.Name),
                            FeaturesUrl = _dataSourceSettingsFactory.GetFeatureServiceUri(previousDataSource.QuatavioServer)
                        });
                    }
                    else
                    {
                        current.DataSources.Add(new DataSourceSettings_V1_0()
                        {
                            Name = previousDataSource.Name,
                            IsSso = previousDataSource.IsSso,
                            QuatavioServer = previousDataSource.QuatavioServer,
                            AuthServer = previousDataSource.AuthServer,
                            AuthSsoServer = previousDataSource.IsSso ? previousDataSource.AuthServer + "/frontdoor/saml/" + previousDataSource.FriendlyName + "?svcId=auth" : "",
                            PasswordResetUrl = previousDataSource.PasswordResetUrl,
                            Endpoint = previousDataSource.Endpoint,
                            IsReadOnly = ReadonlyDataSourceNames.Contains(previousDataSource.Name),
                            FeaturesUrl = _dataSourceSettingsFactory.GetFeatureServiceUri(previousDataSource.QuatavioServer)
                        });
                    }
                }
            }

            // Feature Settings
            foreach (var previousFeature in previous.Features)
            {
                // Features are merged by exact name: known ones take the legacy IsEnabled, unknown
                // ones are appended, and defaults absent from the legacy list keep their default
                // state.
                var currentFeature = current.Features.FirstOrDefault(d => d.Name == previousFeature.Name);
                if (currentFeature != null)
                {
                    currentFeature.IsEnabled = previousFeature.IsEnabled;
                }
                else
                {
                    current.Features.Add(new FeatureSettings_V1_0
                    {
                        Name = previousFeature.Name,
                        IsEnabled = previousFeature.IsEnabled
                    });
                }
            }

            // Proxy settings
            current.ProxySettings = previous.ProxySettings;
            
            // Always true when reached; problems surface as exceptions rather than as a false
            // result.
            return true;
        }

        /// <summary>
        /// Virtual so a subclass can change the starting settings that TryUpgrade overlays.
        /// </summary>
        protected internal virtual ApplicationSettings_V1_0 GenerateDefaultAppSettings()
        {
            // The DataSources collection initializer calls Add on the list the model already
            // holds, so ApplicationSettings_V1_0 must create that list itself. The Features.Add
            // calls below have the same requirement.
            var appSettings = new ApplicationSettings_V1_0()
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
                    _dataSourceSettingsFactory.GenerateDefaultAwsDataSourceSettings()
                }
            };
            
            // Selects the first generated source, which is Default with the base factory. It is
            // null only if the list is empty.
            appSettings.SelectedDataSourceName = appSettings.DataSources.FirstOrDefault()?.Name;

            // DefaultProxy and ReplaceFormulaOnUpgrade start disabled and the other three start
            // enabled. TryUpgrade then overrides any feature whose name appears in the legacy
            // settings.
            appSettings.Features.Add(new FeatureSettings_V1_0 {Name = DefaultProxyFeatureName, IsEnabled = false});
            appSettings.Features.Add(new FeatureSettings_V1_0 {Name = ReplaceFormulaOnUpgradeFeatureName, IsEnabled = false});
            appSettings.Features.Add(new FeatureSettings_V1_0 {Name = WriteBackFeatureName, IsEnabled = true});
            appSettings.Features.Add(new FeatureSettings_V1_0 {Name = TenantLoggingFeatureName, IsEnabled = true});
            appSettings.Features.Add(new FeatureSettings_V1_0 { Name = MultiSheetFeatureName, IsEnabled = true });
            // Set on every generated settings object, so every upgraded result carries this flag.
            appSettings.HasWhatsNewNotification = true;

            return appSettings;
        }
    }
}
