/*
 * Factory contract that hands out an ILoggingProxy through Create.
 */
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;

namespace Installer.Helpers.Interfaces
{
    public interface IInstallerHelpersLoggingFactory<T>
    {
        ILoggingProxy Create();
    }
}
