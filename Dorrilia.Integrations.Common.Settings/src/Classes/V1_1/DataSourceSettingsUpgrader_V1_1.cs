/*
 * Upgrades one V1_0 data source to V1_1. It copies every V1_0 field and fills in the LaunchDarkly
 * keys by looking up the built-in source of the same name among the three factory defaults. It
 * fails only on null input.
 */
using System.Linq;
using Dorrilia.Integrations.Common.Settings.Interfaces.Current;
using Dorrilia.Integrations.Common.Settings.Interfaces.V1_1;
using Dorrilia.Integrations.Common.Settings.Models.V1_0;
using Dorrilia.Integrations.Common.Settings.Models.V1_1;

namespace Dorrilia.Integrations.Common.Settings.Classes.V1_1
{
    /// <summary>
    /// Copies a V1_0 data source; the LaunchDarkly keys new in V1_1 come from the built-in source of
    /// the same name and stay empty for a source the user added.
    /// </summary>
    internal class DataSourceSettingsUpgrader_V1_1 : IDataSourceSettingsUpgrader_V1_1
    {
        private readonly IDataSourceSettingsFactory _dataSourceSettingsFactory;

        public DataSourceSettingsUpgrader_V1_1(IDataSourceSettingsFactory dataSourceSettingsFactory)
        {
            _dataSourceSettingsFactory = dataSourceSettingsFactory;
        }

        public bool TryUpgrade(DataSourceSettings_V1_0 previous, out DataSourceSettings_V1_1 current)
        {
            current = null;
            if (previous == null)
            {
                return false;
            }

            // Names are matched exactly and case-sensitively, so a renamed built-in source gets no
            // keys. The three defaults are generated anew on each call.
            var builtIn = new[]
            {
                _dataSourceSettingsFactory.GenerateDefaultDataSourceSettings(),
                _dataSourceSettingsFactory.GenerateDefaultGcpDataSourceSettings(),
                _dataSourceSettingsFactory.GenerateDefaultAwsDataSourceSettings()
            }.FirstOrDefault(d => d.Name == previous.Name);

            // The null-conditional access leaves both keys null when no built-in source matches,
            // instead of throwing.
            current = new DataSourceSettings_V1_1
            {
                Name = previous.Name,
                IsSso = previous.IsSso,
                QuatavioServer = previous.QuatavioServer,
                AuthServer = previous.AuthServer,
                AuthSsoServer = previous.AuthSsoServer,
                PasswordResetUrl = previous.PasswordResetUrl,
                Endpoint = previous.Endpoint,
                IsReadOnly = previous.IsReadOnly,
                FeaturesUrl = previous.FeaturesUrl,
                LaunchDarklyMobileKey = builtIn?.LaunchDarklyMobileKey,
                LaunchDarklyRelayProxyUrl = builtIn?.LaunchDarklyRelayProxyUrl
            };
            // Once past the null check this is always true; the copied values are not validated.
            return true;
        }
    }
}
