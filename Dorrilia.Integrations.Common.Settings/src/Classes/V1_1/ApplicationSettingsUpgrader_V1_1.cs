/*
 * Builds V1_1 settings from V1_0 by copying the top-level values and upgrading each data source
 * through the injected upgrader. It then appends the built-in environments and selects the first
 * one by name. If any data source fails to upgrade, the whole upgrade fails with a null result, so
 * partly upgraded settings never escape.
 */
using System.Linq;
using Dorrilia.Integrations.Common.Settings.Interfaces.Current;
using Dorrilia.Integrations.Common.Settings.Interfaces.V1_1;
using Dorrilia.Integrations.Common.Settings.Models.V1_0;
using Dorrilia.Integrations.Common.Settings.Models.V1_1;

namespace Dorrilia.Integrations.Common.Settings.Classes.V1_1
{
    /// <summary>
    /// V1_0 to V1_1: every V1_0 value is kept; V1_1 adds the universal-login environments, which
    /// start as the built-in ones with universal login off, and the LaunchDarkly keys per source.
    /// </summary>
    internal class ApplicationSettingsUpgrader_V1_1 : IApplicationSettingsUpgrader_V1_1
    {
        private readonly IDataSourceSettingsUpgrader_V1_1 _dataSourceSettingsUpgrader;
        private readonly IEnvironmentSettingsFactory _environmentSettingsFactory;

        public ApplicationSettingsUpgrader_V1_1(IDataSourceSettingsUpgrader_V1_1 dataSourceSettingsUpgrader, IEnvironmentSettingsFactory environmentSettingsFactory)
        {
            _dataSourceSettingsUpgrader = dataSourceSettingsUpgrader;
            _environmentSettingsFactory = environmentSettingsFactory;
        }

        public bool TryUpgrade(ApplicationSettings_V1_0 previous, out ApplicationSettings_V1_1 current)
        {
            current = null;
            if (previous == null)
            {
                return false;
            }

            // UseUniversalLogin is set to false explicitly, so the environments added below exist
            // but are not in use after the upgrade.
            current = new ApplicationSettings_V1_1
            {
                WorkbookSettings = previous.WorkbookSettings,
                Features = previous.Features,
                QuatavioTimeoutSettings = previous.QuatavioTimeoutSettings,
                SelectedDataSourceName = previous.SelectedDataSourceName,
                ProxySettings = previous.ProxySettings,
                HasWhatsNewNotification = previous.HasWhatsNewNotification,
                UseUniversalLogin = false
            };

            // previous.DataSources and current.DataSources must be non-null. Source order is kept,
            // so SelectedDataSourceName still names the same entry.
            foreach (var previousDataSource in previous.DataSources)
            {
                if (!_dataSourceSettingsUpgrader.TryUpgrade(previousDataSource, out DataSourceSettings_V1_1 dataSource))
                {
                    current = null;
                    return false;
                }
                current.DataSources.Add(dataSource);
            }

            current.Environments.AddRange(_environmentSettingsFactory.GenerateDefaultEnvironmentSettings());
            // With the built-in list this is "Default"; an empty list leaves the selection null.
            current.SelectedUniversalLoginEnvironment = current.Environments.FirstOrDefault()?.Name;
            return true;
        }
    }
}
