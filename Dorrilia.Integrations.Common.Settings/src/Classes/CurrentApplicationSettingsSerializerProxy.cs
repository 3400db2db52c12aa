/*
 * Reads and writes settings files in the current on-disk format by pairing the V1_1 serializer
 * with the current settings factory. On write, the factory turns IApplicationSettings into the
 * V1_1 model before it is serialized. On read, the V1_1 model is turned back into
 * IApplicationSettings.
 */
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces.Current;
using Dorrilia.Integrations.Common.Settings.Interfaces.V1_1;
using Dorrilia.Integrations.Common.Settings.Models.V1_1;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Newtonsoft.Json;

namespace Dorrilia.Integrations.Common.Settings.Classes
{
    internal class CurrentApplicationSettingsSerializerProxy : ICurrentApplicationSettingsSerializerProxy
    {
        private readonly IApplicationSettingsSerializerProxy_V1_1 _currentVersionSerializerProxy;
        private readonly ICurrentApplicationSettingsFactory _currentFactory;

        private static ILoggingProxy _log;

        public CurrentApplicationSettingsSerializerProxy(
            IApplicationSettingsSerializerProxy_V1_1 currentVersionSerializerProxy,
            ICurrentApplicationSettingsFactory currentFactory, 
            ILoggingFactory<CurrentApplicationSettingsSerializerProxy> loggingFactory)
        {
            _currentVersionSerializerProxy = currentVersionSerializerProxy;
            _currentFactory = currentFactory;
            _log = loggingFactory.Create();
        }

        /// <summary>
        /// Returns whatever the V1_1 serializer reports, and the conversion happens before any
        /// write.
        /// </summary>
        public bool Serialize(IApplicationSettings inputObject, string fileName)
        {
            return _currentVersionSerializerProxy.Serialize(_currentFactory.Create(inputObject), fileName);
        }

        public bool TryDeserialize(string fileName, out IApplicationSettings outputObject)
        {
            // Reset first, so a failed read leaves the out value null and returns false.
            outputObject = null;
            if (_currentVersionSerializerProxy.TryDeserialize(fileName, out ApplicationSettings_V1_1 currentVersionSettings))
            {
                outputObject = _currentFactory.Create(currentVersionSettings);
                return true;
            }
            return false;
        }
    }
}
