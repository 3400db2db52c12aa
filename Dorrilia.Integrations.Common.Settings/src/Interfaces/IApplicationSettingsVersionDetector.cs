/*
 * Version detector over settings sources that also finds the newest settings file and maps a
 * version to its file and directory names.
 */
using System;

namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    public interface IApplicationSettingsVersionDetector : IVersionDetector<string>
    {
        bool TryGetMostRecentApplicationSettingsFile(out Version version, out string fullSettingsFilePath);
        string GetApplicationSettingsFullFileName(Version version);
        string GetSettingsDirectoryName(Version version);
        string GetApplicationName();
    }
}
