/*
 * Upgrades a settings file of a given version, returning success and the resulting settings.
 */
using System;

namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    public interface IApplicationSettingsUpgrader
    {
        bool TryUpgrade(string settingsFileFullPath, Version settingsFileVersion, out IApplicationSettings applicationSettings);
    }
}
