/*
 * Builds logging proxies, each with a fresh ProcessLogGenerator, tagged with T or a caller-chosen
 * type.
 */
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.Logging.ProcessMetrics;

namespace Dorrilia.Plugins.PPTX.Modules
{
    public class LoggingFactory<T> : ILoggingFactory<T>
    {
        /// <summary>
        /// Used only through the class type; callers holding ILoggingFactory&lt;T&gt; reach the
        /// explicit implementation below.
        /// </summary>
        public ILoggingProxy Create() =>
            new LoggingProxy(new ProcessLogGenerator(),typeof(T));

        Dorrilia.Plugins.Logging.LoggingProxy.Interfaces.ILoggingProxy ILoggingFactory<T>.Create() =>
            new Dorrilia.Plugins.Logging.LoggingProxy.Classes.LoggingProxy<T>(new ProcessLogGenerator());

        /// <summary>
        /// TOther, not T, tags the proxy, so one factory can serve other types.
        /// </summary>
        Dorrilia.Plugins.Logging.LoggingProxy.Interfaces.ILoggingProxy ILoggingFactory.Create<TOther>() =>
            new Dorrilia.Plugins.Logging.LoggingProxy.Classes.LoggingProxy<TOther>(new ProcessLogGenerator());
    }
}
