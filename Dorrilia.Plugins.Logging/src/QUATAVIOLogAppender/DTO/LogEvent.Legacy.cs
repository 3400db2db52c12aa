/*
 * Turns a log4net event into a JSON-ready record with a mapped level, UTC ticks, the formatted
 * message and, if the message has one, a session ID. The caller supplies the formatting function,
 * so the message text follows the appender's layout.
 */
using log4net.Core;
using Newtonsoft.Json;
using System;
using System.Text.RegularExpressions;

namespace Dorrilia.Plugins.Logging.QUATAVIOLogAppender.DTO
{
    public class LogEvent
    {
        public LogEvent() { }

        public LogEvent(LoggingEvent loggingEvent, Func<LoggingEvent, string> format)
        {
            // A null event leaves every property at its default.
            if (null == loggingEvent) return;
            this.Level = loggingEvent.Level.ToLogLevel();
            this.Timestamp = loggingEvent.TimeStampUtc.Ticks;
            this.Message = format(loggingEvent);
            // SessionId is set only when a "sessionID = ...;" fragment appears in the message;
            // otherwise it stays null.
            if (!string.IsNullOrWhiteSpace(this.Message) && Regex.IsMatch(this.Message , sessionIdPattern))
            {
                this.SessionId = Regex.Match(this.Message, sessionIdPattern).Groups["sessionID"]?.Value;
            }
        }

        [JsonProperty("level")]
        public LogLevel Level { get; set; }

        [JsonProperty("timestamp")]
        public long Timestamp { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("sessionId")]
        public string SessionId { get; set; } = null;

        private string sessionIdPattern = @"sessionID = (?<sessionID>[\s\w-~]*);";
    }
}
