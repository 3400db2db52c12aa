/*
 * Maps numeric log4net levels onto the service's five level names by value range.
 */
using log4net.Core;
using Dorrilia.Plugins.Excel.Logging.QUATAVIOLogAppender.DTO;

namespace Dorrilia.Plugins.Excel.Logging.QUATAVIOLogAppender
{
    public static class LogLevelExtensionMethods
    {
        /// <summary>
        /// For example, 45000 maps to INFO. Anything below 30000, and int.MaxValue itself, falls
        /// through to TRACE.
        /// </summary>
        public static LogLevel ToLogLevel(this Level level)
        {

            if (level.Value >= 30000 && level.Value < 40000)
            {
                return LogLevel.DEBUG;
            }

            if (level.Value >= 40000 && level.Value < 60000)
            {
                return LogLevel.INFO;
            }

            if (level.Value >= 60000 && level.Value < 70000)
            {
                return LogLevel.WARN;
            }

            if (level.Value >= 70000 && level.Value < int.MaxValue)
            {
                return LogLevel.ERROR;
            }
            return LogLevel.TRACE;
        }

    }
}
