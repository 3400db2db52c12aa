/*
 * Turns a log4net event into the flat record sent to the logging service, with level, UTC tick
 * timestamp, rendered message, and a session id taken from the message text. Constructed with a
 * null event, every property keeps its default, so Level reads as ERROR.
 */
using System.Text.RegularExpressions;
using log4net.Core;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Excel.Logging.QUATAVIOLogAppender.DTO
{
    public class LogEvent
    {
        /// <summary>
        /// The message must contain "sessionID = " followed by word characters, whitespace, '-' or
        /// '~' and then a semicolon; for example "sessionID = abc1; start" gives SessionId "abc1",
        /// and only the first match is used.
        /// </summary>
        private string sessionIdPattern = "sessionID = (?<sessionID>[\\s\\w-~]*);";

        [JsonProperty("level")]
        public LogLevel Level { get; set; }

        [JsonProperty("timestamp")]
        public long Timestamp { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("sessionId")]
        public string SessionId { get; set; }

        public LogEvent()
        {
        }

        public LogEvent(LoggingEvent loggingEvent)
        {
            if (loggingEvent == null)
            {
                return;
            }

            this.Level = loggingEvent.Level.ToLogLevel();
            this.Timestamp = loggingEvent.TimeStampUtc.Ticks;
            this.Message = loggingEvent.RenderedMessage;
            if (!string.IsNullOrWhiteSpace(this.Message) && Regex.IsMatch(this.Message, sessionIdPattern))
            {
                this.SessionId = Regex.Match(this.Message, sessionIdPattern).Groups["sessionID"]?.Value;
            }
        }
    }
}
