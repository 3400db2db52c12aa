/*
 * Groups the V1_0 settings contracts: reading and writing V1_0 files, upgrading legacy settings to
 * V1_0, and a factory that can also build default V1_0 settings.
 */
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Models.Legacy;
using Dorrilia.Integrations.Common.Settings.Models.V1_0;

namespace Dorrilia.Integrations.Common.Settings.Interfaces.V1_0
{
    internal interface IApplicationSettingsSerializerProxy_V1_0 : ISerializerProxy<ApplicationSettings_V1_0>, IDeserializerProxy<ApplicationSettings_V1_0>
    {
    }

    internal interface IApplicationSettingsUpgrader_V1_0 : IUpgrader<ApplicationSettings_Legacy, ApplicationSettings_V1_0>
    {
    }

    internal interface IApplicationSettingsFactory_V1_0 : IApplicationSettingsFactory<ApplicationSettings_V1_0>
    {
        ApplicationSettings_V1_0 GenerateDefaultSettings();
    }
}
