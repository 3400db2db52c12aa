using Dorrilia.Plugins.Data.Quatavio.RestClients;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using System;

namespace Dorrilia.Plugins.Business
{
    /// <summary>
    ///     Component that keeps track of the current session id for test harness.
    /// </summary>
    public class SessionIdRefresher : IDisposable
    {
        /// <summary>Observe events for session id.</summary>
        public event Action<string> SessionIDObserved = (id) => { };

        /// <summary>Constructor subscribes to newSessionIDStream and publish an event.</summary>
        /// <param name="requestClient">Request Client Instance.</param>
        /// <param name="loggingProxy">LoggingProxy Instance.</param>
        public SessionIdRefresher(ObservableRestClient requestClient, ILoggingProxy loggingProxy = null)
        {
            if (requestClient == null)
            {
                throw new ArgumentNullException(nameof(requestClient));
            }

            // The subscription is never kept or disposed, so it lives as long as the request
            // client's SessionId stream and Dispose does not end it.
            requestClient.SessionId
                .Subscribe(
                    (x) =>
                    {
                        // The property is set before the event fires, so handlers see the logger
                        // already tagged with this id; a null logging proxy only skips tagging.
                        loggingProxy?.TrySetProperty("sessionID", x);
                        SessionIDObserved(x);
                    });
        }

        #region IDisposable Members
        // <summary>Do nothing.</summary>
        public void Dispose()
        { }
        #endregion
    }
}
