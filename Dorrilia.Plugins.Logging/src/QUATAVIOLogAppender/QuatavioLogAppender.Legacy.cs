/*
 * log4net appender that formats each event with its Layout and posts it to an HTTP log service,
 * whose URL and key come from the global context properties LogBaseUrl and LogKey. Until both are
 * set, events wait in a bounded queue. The first event that finds them builds a client and sends
 * the backlog as one batch.
 */
using System;
using System.IO;
using Dorrilia.Plugins.Logging.QUATAVIOLogAppender.DTO;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using RestSharp;
using RestSharp.Serializers.Newtonsoft.Json;

namespace Dorrilia.Plugins.Logging.QUATAVIOLogAppender
{
  public class QuatavioLogAppender : AppenderSkeleton
  {
    /// <summary>
    /// Uses the default limit of 1000, so if more events pile up before configuration, the oldest
    /// are lost.
    /// </summary>
    private readonly FixedSizedQueue<LogEvent> _logEventQueue = new FixedSizedQueue<LogEvent>();

    private QuatavioLoggingClient _client;

    protected override void Append(LoggingEvent loggingEvent)
    {
      if (null == loggingEvent) return;
      var logEvent = new LogEvent(loggingEvent, (_event) =>
      {
        var sw = new StringWriter();
        this.Layout.Format(sw, _event);
        return sw.ToString();
      });
      var url = GlobalContext.Properties["LogBaseUrl"];
      var token = GlobalContext.Properties["LogKey"];
      //Check here that the token hasn't changed.
      if (_client != null && token != null && _client.Token.Equals((token.ToString()))) {
        _client.Log(logEvent);
      }
      else {
        _logEventQueue.Enqueue(logEvent);

        if (token == null || url == null) return;
        var urlString = url.ToString();
        var tokenString = token.ToString();
        if (!string.IsNullOrWhiteSpace(tokenString) && !string.IsNullOrWhiteSpace(urlString))
        {
          this._client = new QuatavioLoggingClient.Builder()
              .SetKey(tokenString)
              .SetUrl(urlString)
              .Build();
          var events = _logEventQueue.DeQueueAll();
          _client.Log(events);
        }
      }
    }
  }
}
