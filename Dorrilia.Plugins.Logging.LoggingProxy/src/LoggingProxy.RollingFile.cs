using System;
using System.Linq;
using log4net.Appender;

namespace Dorrilia.Plugins.Logging.LoggingProxy
{
    public partial class LoggingProxy
    {
        /// <summary>
        /// File of the first rolling file appender in this logger's repository; empty when none is configured.
        /// </summary>
        public string GetRollingFileAppenderFilePath(Version currentApplicationVersion)
        {
            return this._log.Logger.Repository.GetAppenders().OfType<RollingFileAppender>().FirstOrDefault()?.File ?? string.Empty;
        }
    }
}
