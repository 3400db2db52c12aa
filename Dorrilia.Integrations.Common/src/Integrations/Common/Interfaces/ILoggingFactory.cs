/*
 * Creates logging proxies, typed per call or fixed by the interface's type parameter.
 */
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;

namespace Dorrilia.Integrations.Common.Interfaces
{
    public interface ILoggingFactory
    {
        ILoggingProxy Create<T>();
    }

    public interface ILoggingFactory<T> : ILoggingFactory
    {
        ILoggingProxy Create();
    }
}
