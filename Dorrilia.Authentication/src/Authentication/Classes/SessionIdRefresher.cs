/*
 * Subscribes to a REST client's session-id stream and, for every id it emits, stores the id in
 * log4net's global context property "sessionID" and then raises SessionIDObserved.
 */
using System;
using Dorrilia.Plugins.Data.Quatavio.RestClients;
using log4net;

namespace Dorrilia.Authentication.Classes
{
    public class SessionIdRefresher : IDisposable
    {
        /// <summary>
        /// Starting with an empty handler lets the subscription raise the event without first
        /// checking for null.
        /// </summary>
        public event Action<string> SessionIDObserved = id => { };

        public SessionIdRefresher(ObservableRestClient requestClient)
        {
            if (requestClient == null) { throw new ArgumentNullException(nameof(requestClient)); }

            requestClient.SessionId.Subscribe(x => {
                GlobalContext.Properties["sessionID"] = x;
                SessionIDObserved(x);
            }); //Static subscription.
        }

        public void Dispose() { }
    }
}
