/*
 * Target levels produced by ToLogLevel and written as the record's level field.
 */
namespace Dorrilia.Plugins.Logging.QUATAVIOLogAppender.DTO
{
  public enum LogLevel
  {
    ERROR, WARN, DEBUG, INFO, TRACE
  }
}
