/*
 * log4net appender that forwards each event to the logging service. Until the global context holds
 * both "LogBaseUrl" and "LogKey", events are buffered. Once both are set, it builds a client,
 * sends the buffer as one batch, and then sends each later event on its own.
 */
using log4net.Appender;
using log4net.Core;

using Dorrilia.Plugins.Excel.Logging.QUATAVIOLogAppender.DTO;

namespace Dorrilia.Plugins.Excel.Logging.QUATAVIOLogAppender
{
    public class QuatavioAppender : AppenderSkeleton
    {
        private QuatavioLoggingClient _client;

        protected override void Append(LoggingEvent loggingEvent)
        {
            if (loggingEvent == null)
            {
                return;
            }

            var @event = new LogEvent(loggingEvent);

            if (_client != null)
            {
                _client.Log(@event);
            }
            else
            {
                // The current event is queued before the settings check, so it is included in the
                // first batch flush.
                _logEventQueue.Enqueue(@event);

                var url = log4net.GlobalContext.Properties["LogBaseUrl"];
                var key = log4net.GlobalContext.Properties["LogKey"];

                if (key != null && url != null)
                {
                    string value = url.ToString(), valueToken = key.ToString();
                    // Both values must be non-blank, matching Builder.Build, so Build is not
                    // expected to throw here.
                    if (!string.IsNullOrWhiteSpace(valueToken) && !string.IsNullOrWhiteSpace(value))
                    {
                        _client = new QuatavioLoggingClient.Builder()
                            .SetKey(valueToken)
                            .SetUrl(value)
                            .Build();

                        LogEvent[] events = _logEventQueue.DeQueueAll();
                        _client.Log(events);
                    }
                }
            }
        }
        /// <summary>
        /// Holds at most 1000 events; if the settings take longer than that to appear, the oldest
        /// events are lost.
        /// </summary>
        private readonly FixedSizedQueue<LogEvent> _logEventQueue = new FixedSizedQueue<LogEvent>(1000);
    }
}
