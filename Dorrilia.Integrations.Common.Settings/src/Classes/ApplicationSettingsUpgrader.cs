/*
 * Turns a settings file in an older format into the current IApplicationSettings by choosing a
 * migration chain from the file's version. The major version picks the branch: major 3 files are
 * read as the legacy model and stepped through V1_0 and then V1_1, while major 4 files go to a
 * second switch on the minor version. Every chain ends at a V1_1 model, which the current factory
 * converts. A failed step leaves the out value null and returns false.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces.Current;
using Dorrilia.Integrations.Common.Settings.Interfaces.Legacy;
using Dorrilia.Integrations.Common.Settings.Interfaces.V1_0;
using Dorrilia.Integrations.Common.Settings.Interfaces.V1_1;
using Dorrilia.Integrations.Common.Settings.Models.Legacy;
using Dorrilia.Integrations.Common.Settings.Models.V1_0;
using Dorrilia.Integrations.Common.Settings.Models.V1_1;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Classes
{
    internal class ApplicationSettingsUpgrader : IApplicationSettingsUpgrader
    {
        private readonly IApplicationSettingsDeserializer_Legacy _legacyDeserializer;
        private readonly IApplicationSettingsUpgrader_V1_0 _upgrader_v1_0;
        private readonly IApplicationSettingsUpgrader_V1_1 _upgrader_v1_1;
        private readonly ICurrentApplicationSettingsFactory _currentFactory;
        private readonly IApplicationSettingsSerializerProxy_V1_0 _deserializer_v1_0;
        private readonly IApplicationSettingsSerializerProxy_V1_1 _deserializer_v1_1;

        /// <summary>
        /// Static, so each new instance replaces the logger that all instances share.
        /// </summary>
        private static ILoggingProxy _log;

        public ApplicationSettingsUpgrader(
            IApplicationSettingsDeserializer_Legacy legacyDeserializer,
            IApplicationSettingsSerializerProxy_V1_0 deserializer_v1_0,
            IApplicationSettingsSerializerProxy_V1_1 deserializer_v1_1,
            IApplicationSettingsUpgrader_V1_0 upgrader_v1_0,
            IApplicationSettingsUpgrader_V1_1 upgrader_v1_1,
            ICurrentApplicationSettingsFactory currentFactory, 
            ILoggingFactory<ApplicationSettingsUpgrader> loggingFactory)
        {
            _legacyDeserializer = legacyDeserializer;
            _upgrader_v1_0 = upgrader_v1_0;
            _upgrader_v1_1 = upgrader_v1_1;
            _currentFactory = currentFactory;
            _deserializer_v1_0 = deserializer_v1_0;
            _deserializer_v1_1 = deserializer_v1_1;

            _log = loggingFactory.Create();
        }

        /// <summary>
        /// settingsFileVersion must not be null, because its Major is read first. Example: version
        /// 3.2 goes legacy, then V1_0, then V1_1, while version 5.0 only logs a warning and returns
        /// false.
        /// </summary>
        public bool TryUpgrade(string settingsFileFullPath, System.Version settingsFileVersion, out IApplicationSettings applicationSettings)
        {
            applicationSettings = null;

            switch (settingsFileVersion.Major)
            {
                case 3:
                {
                    // The conditions run left to right and stop at the first failure, so each
                    // upgrader only receives a model that the previous step produced.
                    if (_legacyDeserializer.TryDeserialize(settingsFileFullPath, out ApplicationSettings_Legacy settingsFileModel_Legacy) &&
                        _upgrader_v1_0.TryUpgrade(settingsFileModel_Legacy, out ApplicationSettings_V1_0 settings_v1_0) &&
                        _upgrader_v1_1.TryUpgrade(settings_v1_0, out ApplicationSettings_V1_1 settings_v1_1))
                    {
                        applicationSettings = _currentFactory.Create(settings_v1_1);
                        return true;
                    }
                    break;
                }
                case 4:
                    return TryUpgradeVersion4(settingsFileFullPath, settingsFileVersion, out applicationSettings);

                default:
                    _log.Warn($"Major version settings file upgrader not found for {settingsFileVersion}.");
                    break;
            }
            
            return false;
        }
        
        /// <summary>
        /// Minor values 0 to 3 are read with the V1_0 deserializer and need one upgrade step. Minor
        /// 4 is read directly as V1_1, and any other minor is unsupported. Example: 4.2 is read as
        /// V1_0 and upgraded, 4.4 skips the upgrade, and 4.7 logs a warning.
        /// </summary>
        private bool TryUpgradeVersion4(string settingsFileFullPath, System.Version settingsFileVersion, out IApplicationSettings applicationSettings)
        {
            applicationSettings = null;

            switch (settingsFileVersion.Minor)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                {
                    if (_deserializer_v1_0.TryDeserialize(settingsFileFullPath, out ApplicationSettings_V1_0 settingsFileModel_v1_0) &&
                        _upgrader_v1_1.TryUpgrade(settingsFileModel_v1_0, out ApplicationSettings_V1_1 settingsFileModel_v1_1))
                    {
                        applicationSettings = _currentFactory.Create(settingsFileModel_v1_1);
                        return true;
                    }
                    break;
                }
                case 4:
                {
                    // No upgrader runs here, because the deserialized V1_1 model goes straight to
                    // the factory.
                    if (_deserializer_v1_1.TryDeserialize(settingsFileFullPath, out ApplicationSettings_V1_1 settingsFileModel_v1_1))
                    {
                        applicationSettings = _currentFactory.Create(settingsFileModel_v1_1);
                        return true;
                    }
                    break;
                }
                default:
                    _log.Warn($"Minor version settings file upgrader not found for {settingsFileVersion}.");
                    break;
            }

            // Reached after a logged unknown minor version or a failed read or upgrade, with the
            // out value still null.
            return false;
        }
    }
}
