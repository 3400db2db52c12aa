using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Plugins.Logging.LoggingProxy.Classes;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Dorrilia.Plugins.Logging.ProcessMetrics;

namespace Dorrilia.Plugins.Excel.GUI.Modules
{
    /// <summary>
    /// Logging factory -
    /// This factory is to create logging proxies for given type
    /// </summary>
    public class LoggingFactory<T> : LoggingFactory, ILoggingFactory<T>
    {
        /// <summary>
        /// Create proxy for given type
        /// </summary>
        public new ILoggingProxy Create()
        {
            // The new keyword hides the base Create<T> rather than overriding it, so this method
            // is only reached through a reference typed as LoggingFactory<T> or
            // ILoggingFactory<T>.
            return new LoggingProxy(new ProcessLogGenerator(), typeof(T));
        }
    }

    /// <summary>
    /// Logging factory
    /// This factory is for logging factories for usability of extensions
    /// </summary>
    public class LoggingFactory : ILoggingFactory
    {
        /// <summary>
        /// Create type specific logging proxy instance.
        /// </summary>
        /// <returns>Logging proxy </returns>
        public ILoggingProxy Create<T>()
        {
            // Each call builds a new proxy and log generator, so callers that want to share one
            // instance have to keep it themselves.
            return new LoggingProxy(new ProcessLogGenerator(), typeof(T));
        }
    }
}
