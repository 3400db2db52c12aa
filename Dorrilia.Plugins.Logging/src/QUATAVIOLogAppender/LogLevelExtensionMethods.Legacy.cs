/*
 * Maps log4net's numeric level values onto the five DTO levels by range.
 */
using log4net.Core;
using QuatavioLogging = Dorrilia.Plugins.Logging.QUATAVIOLogAppender.DTO;

namespace Dorrilia.Plugins.Logging.QUATAVIOLogAppender
{
  public static class LogLevelExtensionMethods
  {
    // Original mapping
    // DEBUG 30000
    // INFO 40000
    // WARN 60000
    // ERROR 70000
    public static QuatavioLogging.LogLevel ToLogLevel(this Level level)
    {
      // Example: Warn (60000) falls in [60000, 70000) and becomes WARN. Fatal (110000) becomes
      // ERROR. Values below 30000, and exactly int.MaxValue, fall through to TRACE.
      if (level.Value >= 30000 && level.Value < 40000) return QuatavioLogging.LogLevel.DEBUG;
      if (level.Value >= 40000 && level.Value < 60000) return QuatavioLogging.LogLevel.INFO;
      if (level.Value >= 60000 && level.Value < 70000) return QuatavioLogging.LogLevel.WARN;
      if (level.Value >= 70000 && level.Value < int.MaxValue) return QuatavioLogging.LogLevel.ERROR;
      return QuatavioLogging.LogLevel.TRACE;
    }
  }
}
