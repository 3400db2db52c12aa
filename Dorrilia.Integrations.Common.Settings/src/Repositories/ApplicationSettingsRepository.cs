/*
 * Loads, repairs and saves the application settings file, and offers read-modify-write helpers for
 * parts of it. Loading first tries the current version's file, then upgrades the newest older
 * file, then falls back to generated defaults; the latter two results are written back. Default
 * environments missing by name are then added in memory only. Each Save, Update and AddOrUpdate
 * helper reloads from disk through TryLoad, changes that object and writes it back, so no settings
 * object is kept between calls.
 */
using System;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Settings.Models;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.Integrations.Common.Settings.Repositories
{
    internal class ApplicationSettingsRepository : IApplicationSettingsRepository
    {
        readonly IFileIoProxy _fileIoProxy;
        /// <summary>
        /// The running assembly's version, bound in SettingsModule. It chooses the settings file
        /// and directory and forms GetProductVersion.
        /// </summary>
        readonly Version _applicationVersion;
        readonly ICurrentApplicationSettingsSerializerProxy _currentApplicationSettingsSerializerProxy;
        readonly IApplicationSettingsUpgrader _settingsUpgrader;
        readonly IApplicationSettingsVersionDetector _applicationSettingsVersionDetector;
        readonly IApplicationSettingsFactory _applicationSettingsFactory;
        /// <summary>
        /// Static, so all instances share the logger assigned by the most recently constructed one.
        /// </summary>
        static ILoggingProxy _log;

        public ApplicationSettingsRepository(
            IFileIoProxy fileIoProxy,
            Version applicationVersion,
            ICurrentApplicationSettingsSerializerProxy currentApplicationSettingsSerializerProxy,
            IApplicationSettingsUpgrader settingsUpgrader,
            IApplicationSettingsVersionDetector applicationSettingsVersionDetector,
            IApplicationSettingsFactory applicationSettingsFactory,
            ILoggingFactory<ApplicationSettingsRepository> loggingFactory
        )
        {
            _fileIoProxy = fileIoProxy;
            _applicationVersion = applicationVersion;
            _currentApplicationSettingsSerializerProxy = currentApplicationSettingsSerializerProxy;
            _settingsUpgrader = settingsUpgrader;
            _applicationSettingsVersionDetector = applicationSettingsVersionDetector;
            _applicationSettingsFactory = applicationSettingsFactory;
            _log = loggingFactory.Create();
        }

        /// <summary>
        /// Returns the current, upgraded or default settings, topped up with any default
        /// environments they lack; those additions are not saved here.
        /// </summary>
        public IApplicationSettings LoadSettings()
        {
            IApplicationSettings settings = LoadCurrentSettings();
            AddMissingSettings(settings);
            return settings;
        }

        /// <summary>
        /// The order of checks matters. A readable current file wins. An unreadable one
        /// (TryDeserialize returns false) falls through to the upgrade path and is then
        /// overwritten. A missing one first gets its directory created, so the later SaveSettings
        /// has somewhere to write.
        /// </summary>
        IApplicationSettings LoadCurrentSettings()
        {
            string currentSettingsFilename = _applicationSettingsVersionDetector.GetApplicationSettingsFullFileName(_applicationVersion);
            if (_fileIoProxy.Exists(currentSettingsFilename))
            {
                if (_currentApplicationSettingsSerializerProxy.TryDeserialize(currentSettingsFilename, out IApplicationSettings currentSettings))
                    return currentSettings;
            }
            else
            {
                _fileIoProxy.CreateDirectory(_applicationSettingsVersionDetector.GetSettingsDirectoryName(_applicationVersion));
            }
            
            if (_applicationSettingsVersionDetector.TryGetMostRecentApplicationSettingsFile(out Version oldVersion, out string settingsOldFilename))
            {
                if(_settingsUpgrader.TryUpgrade(settingsOldFilename, oldVersion, out IApplicationSettings currentSettings))
                {
                    // Saving the upgraded result means the next load finds the current file and
                    // skips the upgrade.
                    SaveSettings(currentSettings);
                    return currentSettings;
                }
            }
            // Reached when no older file exists or the upgrade fails. The defaults are saved so
            // that the next load reads them from the current file.
            IApplicationSettings defaultSettings = _applicationSettingsFactory.GenerateDefaultSettings();
            SaveSettings(defaultSettings);
            return defaultSettings;
        }

        /// <summary>
        /// Appends each default environment whose Name matches no loaded one and leaves existing
        /// entries as loaded, even if their values differ. For example, loaded {A} with defaults
        /// {A, B} gives {A, B}, keeping the loaded A.
        /// </summary>
        private void AddMissingSettings(IApplicationSettings settings)
        {
            foreach (IEnvironmentSettings env in _applicationSettingsFactory.GenerateDefaultSettings().Environments)
            {
                if (!settings.Environments.Any(e => e.Name == env.Name))
                {
                    settings.Environments.Add(env);
                }
            }
        }

        /// <summary>
        /// Succeeds only when the loaded settings are the concrete ApplicationSettings, the one
        /// type SaveSettings writes. Every call goes through LoadSettings, so it rereads the disk
        /// and may create a file.
        /// </summary>
        internal bool TryLoad(out ApplicationSettings settings)
        {
            settings = null;

            if (LoadSettings() is ApplicationSettings loadedSettings)
            {
                settings = loadedSettings;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Other IApplicationSettings types are skipped without a write. The target is always the
        /// current version's file, even for settings just upgraded from an older one.
        /// </summary>
        internal void SaveSettings(IApplicationSettings settings)
        {
            if (settings is ApplicationSettings _settings)
            {
                string settingsFile = _applicationSettingsVersionDetector.GetApplicationSettingsFullFileName(_applicationVersion);
                _currentApplicationSettingsSerializerProxy.Serialize(_settings, settingsFile);
            }
        }

        /// <summary>
        /// Returns a fresh object on each call; nothing is read from disk.
        /// </summary>
        public IDeveloperSettings LoadDeveloperSettings() => new DeveloperSettings();

        public void SaveDataSourceSettings(
            IDataSourceSettings selectedDataSource,
            IEnumerable<IDataSourceSettings> dataSources,
            bool useUniversalLogin,
            IEnvironmentSettings selectedUniversalLoginEnvironment
            )
        {
            if (TryLoad(out ApplicationSettings settings))
            {
                // A null list keeps the stored data sources. Any other list, even an empty one,
                // replaces them entirely.
                if (dataSources != null)
                {
                    settings.DataSources = dataSources.ToList();
                }

                // The name comparison is ordinal and therefore case-sensitive. A miss is only
                // logged, and the selection below is still written.
                bool found = settings.DataSources.Any(d => 
                    string.CompareOrdinal(d.Name, selectedDataSource.Name) == 0);

                if (found == false)
                {
                    _log.Error(@"SaveDataSourceSettings failed. There has been a glitch in the matrix");
                }

                settings.SelectedDataSourceName = selectedDataSource.Name;
                settings.UseUniversalLogin = useUniversalLogin;
                // When no environment is selected, an empty string is stored.
                settings.SelectedUniversalLoginEnvironment = selectedUniversalLoginEnvironment?.Name ?? string.Empty;
                SaveSettings(settings);
            }
        }

        /// <summary>
        /// Replaces the stored entry whose Name equals dataSource.Name with the object passed in.
        /// It returns false only when loading does not yield ApplicationSettings, and throws for a
        /// null argument or an unknown name.
        /// </summary>
        public bool UpdateDataSourceSetting(IDataSourceSettings dataSource)
        {
            if (TryLoad(out ApplicationSettings settings))
            {
                if (dataSource == null)
                {
                    throw new ArgumentNullException(@"dataSource cannot be null");
                }

                // FindIndex takes the first match, so when names are duplicated only the first
                // entry is replaced.
                var index = settings.DataSources.FindIndex(x => x.Name == dataSource.Name);
                if (index < 0)
                {
                    throw new KeyNotFoundException(@"Cannot find data source with name " + dataSource.Name);
                }
                settings.DataSources[index] = dataSource;
                SaveSettings(settings);
                return true;
            }
            return false;
        }

        public void SaveDefaultWorkbookSettings(IWorkbookSettings defaultWorkbookSettings)
        {
            if (TryLoad(out ApplicationSettings settings))
            {
                // A null argument leaves the workbook settings unchanged, but the file is still
                // rewritten.
                if (defaultWorkbookSettings != null)
                {
                    settings.WorkbookSettings = defaultWorkbookSettings;
                }
                SaveSettings(settings);
            }
        }

        public void SaveHasWhatsNewNotificationSettings(bool hasWhatsNewNotification)
        {
            if(TryLoad(out ApplicationSettings settings))
            {
                settings.HasWhatsNewNotification = hasWhatsNewNotification;
                SaveSettings(settings);
            }
        }

        /// <summary>
        /// Sets IsEnabled on the first stored feature with the same Name, keeping that stored
        /// object, or appends the object passed in when none matches. For example, stored {X:false}
        /// plus X:true gives {X:true}, and plus Y:true gives {X:false, Y:true}.
        /// </summary>
        public bool AddOrUpdateFeatureSettings(IFeatureSettings featureSetting)
        {
            if (TryLoad(out var settings))
            {
                if (featureSetting == null)
                {
                    throw new ArgumentNullException(@"featureSetting cannot be null");
                }

                var feature = settings.Features.FirstOrDefault(f => f.Name == featureSetting.Name);
                if (feature != null)
                {
                    feature.IsEnabled = featureSetting.IsEnabled;
                } 
                else 
                {
                    settings.Features.Add(featureSetting);
                }

                SaveSettings(settings);
                return true;
            }
            return false;
        }
        
        public string GetProductName() => _applicationSettingsVersionDetector.GetApplicationName();

        public string GetProductVersion() => $@"{_applicationVersion.Major}.{_applicationVersion.Minor}";
    }
}
