/*
 * Maps a log4net level onto the five-value severity by comparing its integer Value with the Error,
 * Warn, Info and Debug thresholds. Each band runs from its own threshold up to the next one.
 */
using log4net.Core;

namespace Dorrilia.Plugins.Logging.QuatavioLogAppender
{
    public static class LogLevelExtensionMethods
    {
        public static Dorrilia.Plugins.Logging.QuatavioLogAppender.Dto.LogLevel ToLogLevel(this Level level)
        {
            // int.MaxValue is excluded, so log4net's Off level falls through to TRACE. Fatal sits
            // above Error, so it maps to ERROR.
            if (level.Value >= Level.Error.Value && level.Value < int.MaxValue)
            {
                return Dorrilia.Plugins.Logging.QuatavioLogAppender.Dto.LogLevel.ERROR;
            }
            if (level.Value >= Level.Warn.Value && level.Value < Level.Error.Value)
            {
                return Dorrilia.Plugins.Logging.QuatavioLogAppender.Dto.LogLevel.WARN;
            }
            if (level.Value >= Level.Info.Value && level.Value < Level.Warn.Value)
            {
                return Dorrilia.Plugins.Logging.QuatavioLogAppender.Dto.LogLevel.INFO;
            }
            if (level.Value >= Level.Debug.Value && level.Value < Level.Info.Value)
            {
                return Dorrilia.Plugins.Logging.QuatavioLogAppender.Dto.LogLevel.DEBUG;
            }
            // Levels below Debug, such as Trace or Verbose, end up here.
            return Dorrilia.Plugins.Logging.QuatavioLogAppender.Dto.LogLevel.TRACE;
        }
    }
}
