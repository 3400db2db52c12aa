/*
 * Each Create call builds a new logging proxy for type T backed by a fresh ProcessLogGenerator, so
 * no proxy is shared between callers.
 */
using Dorrilia.Plugins.Logging.LoggingProxy.Classes;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Dorrilia.Plugins.Logging.ProcessMetrics;
using Installer.Helpers.Interfaces;

namespace Installer.Helpers
{
    /// <inheritdoc />
    public class InstallerHelpersLoggingFactory<T> : IInstallerHelpersLoggingFactory<T>
    {
        /// <inheritdoc />
        public ILoggingProxy Create()
        {
            return new LoggingProxy<T>(new ProcessLogGenerator());
        }
    }
}
