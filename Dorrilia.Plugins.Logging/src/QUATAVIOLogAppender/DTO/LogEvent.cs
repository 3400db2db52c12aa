/*
 * Turns one log4net event into a record of level, UTC tick timestamp, formatted message and an
 * optional session id found in that message.
 */
using System;
using System.Text.RegularExpressions;
using log4net.Core;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Logging.QuatavioLogAppender.Dto
{
    public class LogEvent
    {
        /// <summary>
        /// The group captures the text between "sessionID = " and the next semicolon, so "sessionID
        /// = ab12;" yields "ab12".
        /// </summary>
        private const string sessionIdPattern = @"sessionID = (?<sessionID>[\s\w-~]*);";

        public LogEvent()
        {
        }

        public LogEvent(LoggingEvent loggingEvent, Func<LoggingEvent, string> format)
        {
            // A null event leaves every property at its default.
            if (loggingEvent is null) return;
            Level = loggingEvent.Level.ToLogLevel();
            Timestamp = loggingEvent.TimeStampUtc.Ticks;
            Message = format.Invoke(loggingEvent);
            // When the message has no match, SessionId stays null.
            if (!string.IsNullOrWhiteSpace(Message) && Regex.IsMatch(Message, sessionIdPattern))
            {
                SessionId = Regex.Match(Message, sessionIdPattern).Groups["sessionID"]?.Value;
            }
        }

        [JsonProperty("level")]
        public LogLevel Level { get; set; }

        [JsonProperty("timestamp")]
        public long Timestamp { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("sessionId")]
        public string SessionId { get; set; }
    }
}
