using System.IO;
using log4net.Config;


namespace Dorrilia.Plugins.Logging.LoggingProxy.Classes
{
    /// <summary>
    /// Static logger configuration.
    /// </summary>
    public static class Log4NetConfigurator
    {
        /// <summary>
        /// Configures log4net logging from the given configuration file.
        /// </summary>
        /// <param name="fileInfo">The log4net configuration file</param>
        public static void Configure(FileInfo fileInfo)
        {
            // Applies the file to the default log4net repository; call before loggers are first
            // used.
            XmlConfigurator.Configure(fileInfo);
        }
    }
}
