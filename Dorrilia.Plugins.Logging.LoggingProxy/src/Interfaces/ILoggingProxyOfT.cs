namespace Dorrilia.Plugins.Logging.LoggingProxy.Interfaces
{
    /// <summary>
    /// Logging proxy whose log4net logger is named after T.
    /// </summary>
    public interface ILoggingProxy<T> : ILoggingProxy
    {
    }
}
