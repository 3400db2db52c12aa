/*
 * The severity of each log event, with ERROR as 0 and TRACE as 4.
 */
namespace Dorrilia.Plugins.Logging.QuatavioLogAppender.Dto
{
    public enum LogLevel
    {
        ERROR = 0,
        WARN = 1,
        DEBUG = 2,
        INFO = 3,
        TRACE = 4,
    }
}
