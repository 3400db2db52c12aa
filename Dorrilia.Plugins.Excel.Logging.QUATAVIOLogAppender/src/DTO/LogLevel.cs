/*
 * Level names sent to the service; ERROR is the first member, so it is the default value 0.
 */
namespace Dorrilia.Plugins.Excel.Logging.QUATAVIOLogAppender.DTO
{
    public enum LogLevel
    {
        ERROR,
        WARN,
        DEBUG,
        INFO,
        TRACE
    }
}
