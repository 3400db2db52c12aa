/*
 * Marks types that expose a logging proxy to their callers.
 */
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;

namespace Dorrilia.Integrations.Common.Interfaces
{
    public interface IHasLoggingProxy
    {
        ILoggingProxy LoggingProxy { get; }
    }
}
