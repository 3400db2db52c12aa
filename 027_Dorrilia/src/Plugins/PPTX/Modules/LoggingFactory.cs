using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.Logging.ProcessMetrics;

namespace Dorrilia.Plugins.PPTX.Modules
{
    /// <summary>
    /// Generic factory whose type argument becomes the category the proxy logs under.
    /// </summary>
    public class LoggingFactory<T> : ILoggingFactory<T>
    {
        /// <summary>
        /// Each call builds a new proxy and generator; nothing is cached or shared.
        /// </summary>
        public ILoggingProxy Create() =>
            new LoggingProxy(new ProcessLogGenerator(),typeof(T));
    }
}
