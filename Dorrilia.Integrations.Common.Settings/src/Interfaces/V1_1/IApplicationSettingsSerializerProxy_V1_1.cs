/*
 * Contracts for the V1_1 step: reading and writing V1_1 files, upgrading whole V1_0 settings, and
 * upgrading single data sources, which the whole-settings upgrader calls for each source.
 */
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Models.V1_0;
using Dorrilia.Integrations.Common.Settings.Models.V1_1;

namespace Dorrilia.Integrations.Common.Settings.Interfaces.V1_1
{
    internal interface IApplicationSettingsSerializerProxy_V1_1 : ISerializerProxy<ApplicationSettings_V1_1>, IDeserializerProxy<ApplicationSettings_V1_1>
    {
    }

    internal interface IApplicationSettingsUpgrader_V1_1 : IUpgrader<ApplicationSettings_V1_0, ApplicationSettings_V1_1>
    {
    }

    internal interface IDataSourceSettingsUpgrader_V1_1 : IUpgrader<DataSourceSettings_V1_0, DataSourceSettings_V1_1>
    {
    }
}
