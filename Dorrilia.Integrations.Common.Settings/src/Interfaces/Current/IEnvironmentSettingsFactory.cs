/*
 * Converts environment settings between the IEnvironmentSettings interface and the V1_1 model in
 * both directions, and produces the default set of V1_1 environments.
 */
using System.Collections.Generic;
using Dorrilia.Integrations.Common.Settings.Models.V1_1;

namespace Dorrilia.Integrations.Common.Settings.Interfaces.Current
{
    internal interface IEnvironmentSettingsFactory
    {
        EnvironmentSettings_V1_1 Create(IEnvironmentSettings environmentSettings);
        IEnvironmentSettings Create(EnvironmentSettings_V1_1 environmentSettings);
        IEnumerable<EnvironmentSettings_V1_1> GenerateDefaultEnvironmentSettings();
    }
}
