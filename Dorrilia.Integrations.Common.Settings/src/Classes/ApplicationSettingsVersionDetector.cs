using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Dorrilia.Integrations.Common.Settings.Classes
{
    /// <summary>
    /// Use to detect version of Excel on disk. This is used to migrate settings between versions if
    /// needed. We are anticipating at a minimum, a migration from version 3.1 down to 3.0 which is
    /// the next tag up from the base version tag. But this class is written in a way that it can
    /// also fascilitate a move from version 3.1.xxxxxx up to 3.1.yyyyyy.
    /// </summary>
    internal class ApplicationSettingsVersionDetector : IApplicationSettingsVersionDetector
    {
        private readonly Version _currentVersion;
        private readonly string _applicationName;
        private readonly IFileIoProxy _fileIoProxy;
        private readonly Regex _versionRegex;

        private string _folderName;

        private static ILoggingProxy _log;

        public ApplicationSettingsVersionDetector(Version currentVersion, string applicationName,
            IFileIoProxy fileIoProxy, ILoggingFactory<ApplicationSettingsVersionDetector> loggingFactory)
        {
            _currentVersion = currentVersion;
            _applicationName = applicationName;
            _fileIoProxy = fileIoProxy;
            // Accepts dotted numeric folder names such as "3.1". The unescaped dot matches any
            // character.
            _versionRegex = new Regex(@"^((\d)+.){1,3}(\d+)$");
            // The settings root is LocalApplicationData\Dorrilia\<application name>\ and ends in a
            // separator, so subfolder names can be cut off it directly.
            _folderName = $@"{Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}{Path.DirectorySeparatorChar}Dorrilia{Path.DirectorySeparatorChar}{_applicationName}{Path.DirectorySeparatorChar}";

            // The logger is static, so every new instance replaces the logger shared by all
            // instances.
            _log = loggingFactory.Create();
        }

        /// <summary>
        /// Safe to call even if the settings file does not exist. If the settings file does not exist, it will return
        /// true if a new version of the settings file was detected elsewhere on disk (<see cref="ApplicationSettingsVersionDetector.GetApplicationSettingsFullFileName(Version)"/>),
        /// and false otherwise.
        /// </summary>
        /// <param name="version">
        /// The version string of the settings file that was detected. If the settings file has already been detected, return
        /// the current version of the application.
        /// </param>
        /// <param name="fullSettingsFilePath">
        /// The full path to the settings XML file that was detected.
        /// </param>
        /// <returns>
        /// True if settings file was detected; false otherwise.
        /// </returns>
        public bool TryGetMostRecentApplicationSettingsFile(out Version version, out string fullSettingsFilePath)
        {
            // The current version's file is tried first; only if it is absent is the folder
            // scanned for another version.
            version = _currentVersion;
            fullSettingsFilePath = GetApplicationSettingsFullFileName(_currentVersion);

            if (_fileIoProxy.Exists(fullSettingsFilePath))
            {
                return true;
            }
            return TryGetVersion(() => _folderName, out version, out fullSettingsFilePath);
        }

        public bool TryGetVersion(Func<string> sourceFactory, out Version version, out string source)
        {
            //REM: Initialize out parameters
            version = null;
            source = null;

            //REM: Get the settings file, settings file directory
            var appSettingsDirName = sourceFactory();

            // The directory is created first, so the subdirectory listing does not fail on a first
            // run.
            _fileIoProxy.CreateDirectory(appSettingsDirName);

            // Sorting is by string, not by number, so "3.10" sorts before "3.9".
            var sortedSubdirs = _fileIoProxy.GetSubdirectories(appSettingsDirName).OrderByDescending(d => d);

            foreach (var subdir in sortedSubdirs.ToArray())
            {
                var settingsFileNameFullPath = $"{subdir}{Path.DirectorySeparatorChar}Settings.xml";

                if (_fileIoProxy.Exists(settingsFileNameFullPath))
                {
                    // Removing the root prefix leaves only the version folder name, for example
                    // "3.1".
                    var tempToken = _fileIoProxy.GetDirectoryName(settingsFileNameFullPath).Replace(appSettingsDirName, string.Empty);
                    if (!_versionRegex.IsMatch(tempToken))
                    {
                        continue;
                    }
                    // The file name is rebuilt from major and minor only, so a folder such as
                    // "3.1.2" points at the "3.1" file path.
                    version = new Version(tempToken);
                    source = GetApplicationSettingsFullFileName(version);

                    return true;
                }
            }
            return false;
        }

        protected virtual IEnumerable<Version> GetPreviousVersions(Version currentVersion)
        {
            // 3.1 is the base version; the walk back through earlier versions stops there.
            int[] zero = { 3, 1 }; //REM: Version zero
            if (currentVersion.Major != zero[0] || currentVersion.Minor != zero[1]) //REM: if not version 0, can have a previous version
            {
                Version previousVersion; //REM: Declare previous version
                if (currentVersion.Minor == 0) //REM: Current is 3.0
                {
                    // For a minor of 0, the previous version is taken as major minus one, minor
                    // 99. For example, 4.0 gives 3.99.
                    previousVersion = new Version(currentVersion.Major - 1, 99);
                }
                else
                {
                    previousVersion = new Version(currentVersion.Major, currentVersion.Minor - 1); //REM: Arbitrary decrement of minor version track
                }
                yield return previousVersion;
                // The sequence is recursive and only ends on reaching 3.1. A version below 3.1,
                // such as 3.0, goes back to 2.99, then further down, until Version throws on a
                // negative part.
                foreach (var v in GetPreviousVersions(previousVersion))
                {
                    yield return v;
                }
            }
        }

        public virtual string GetApplicationSettingsFullFileName(Version version)
        {
            return $@"{GetSettingsDirectoryName(version)}{Path.DirectorySeparatorChar}Settings.xml";
        }

        public virtual string GetSettingsDirectoryName(Version version)
        {
            // Only major and minor name the folder, so every build of 3.1 shares one settings
            // file.
            return $@"{_folderName}{version.Major}.{version.Minor}";
        }

        public virtual string GetApplicationName()
        {
            return _applicationName;
        }
    }
}
