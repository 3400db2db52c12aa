/*
 * A log4net appender that formats each event with its Layout and sends it to a remote log service.
 * The service's URL and key come from the GlobalContext properties LogBaseUrl and LogKey. Until
 * both are set, events wait in a bounded queue. Once a client exists, the queued events go out in
 * one batch and later ones go one at a time.
 */
using System.IO;
using Dorrilia.Plugins.Logging.QuatavioLogAppender.Dto;
using log4net;
using log4net.Appender;
using log4net.Core;

namespace Dorrilia.Plugins.Logging.QuatavioLogAppender
{
    public class QuatavioLogAppender : AppenderSkeleton
    {
        private QuatavioLoggingClient _client;
        private readonly FixedSizedQueue<LogEvent> _logEventQueue = new FixedSizedQueue<LogEvent>();

        protected override void Append(LoggingEvent loggingEvent)
        {
            if (loggingEvent is null) return;
            // The formatter writes the event through the configured Layout into a string.
            var logEvent = new LogEvent(loggingEvent, _ => { var sw = new StringWriter(); Layout.Format(sw, _); return sw.ToString(); });
            var url = GlobalContext.Properties["LogBaseUrl"]?.ToString();
            var token = GlobalContext.Properties["LogKey"]?.ToString();
            if (string.IsNullOrWhiteSpace(url) || string.IsNullOrWhiteSpace(token))
            {
                // Clearing the client here sends this event to the queue instead.
                _client = null;
            }
            // If the URL or key has changed, the existing client is stale and a new one is built
            // below.
            if (_client != null && _client.Token == token && _client.Url == url)
            {
                _client.Log(logEvent);
                return;
            }
            // By default the queue holds 1000 events and drops the oldest when full.
            _logEventQueue.Enqueue(logEvent);
            if (!string.IsNullOrWhiteSpace(token) && !string.IsNullOrWhiteSpace(url))
            {
                _client = new QuatavioLoggingClient(url, token);
                var events = _logEventQueue.DeQueueAll();
                _client.Log(events);
            }
        }
    }
}
