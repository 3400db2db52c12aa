/*
 * Tracks one authentication session for each token emitted by the repository's token stream. Each
 * new token discards the previous session's subscriptions and starts two timers: one opens the
 * refresh window, the other ends the session and raises AuthenticationExpired. While the window is
 * open, any request on the request stream calls RefreshAuthentication. That call closes the
 * window, drops the session's timers and request subscription, and asks the repository to refresh
 * with that token; a false result or an exception raises AuthenticationExpired. Dispose ends the
 * token subscription and the current session.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.Plugins.Data.Repositories;
using RestSharp;

namespace Dorrilia.Authentication.Classes
{
    public class AuthenticationRefresher : IDisposable
    {
        private IDisposable authTokenSubscription;
        private CompositeDisposable sessionSubscriptions;

        /// <summary>
        /// Starts with an empty handler, so it can be invoked without a null check.
        /// </summary>
        public event Action AuthenticationExpired = () => { };

        public AuthenticationRefresher(IAuthenticationRepository authenticationRepo, IObservable<IRestRequest> requestStream, int settingsTimeoutQUATAVIO = 20, int settingsTimeoutWindow = 30, TimeSpan? quatavioTimeout = null, TimeSpan? refreshWindow = null)
        {
            if (authenticationRepo == null) throw new ArgumentNullException(nameof(authenticationRepo));
            if (requestStream == null) throw new ArgumentNullException(nameof(requestStream));
            // Explicit TimeSpans take precedence over the minute values. The settings' window (30
            // by default) is the session's length and their QUATAVIO timeout (20) the point where
            // refreshing starts, so the refresh window opens before the session expires.
            quatavioTimeout = quatavioTimeout ?? TimeSpan.FromMinutes(settingsTimeoutWindow);
            refreshWindow = refreshWindow ?? TimeSpan.FromMinutes(settingsTimeoutQUATAVIO);
            // No-op until the first token arrives.
            RefreshAuthentication = () => Task.CompletedTask;

            authTokenSubscription = authenticationRepo.TokenStream.Subscribe(token =>
            {
                // Disposes the previous token's timers so they cannot open a window or expire the
                // new session.
                sessionSubscriptions?.Dispose();
                sessionSubscriptions = new CompositeDisposable();

                // With the defaults this fires 30 minutes after the token arrives. Disposing the
                // session also stops the request subscription.
                sessionSubscriptions.Add(Observable.Timer(DateTimeOffset.Now.Add(quatavioTimeout.Value)).Subscribe(x =>
                {
                    IsRefreshWindowOpen = false;
                    sessionSubscriptions.Dispose();
                    AuthenticationExpired();
                }));

                RefreshAuthentication = async () =>
                {
                    IsRefreshWindowOpen = false;
                    // Disposed before the await, so the expiry timer cannot fire mid-refresh and
                    // later requests trigger nothing until a new token is emitted.
                    sessionSubscriptions.Dispose();
#pragma warning disable AddinTasks // Method execution contains call that will deadlock. (Test).
                    bool result;
                    try
                    {
                        result = await authenticationRepo.RefreshAuthentication(token, CancellationToken.None);
                    }
                    catch (Exception)
                    {
                        // Any exception counts as a failed refresh.
                        result = false;
                    }
#pragma warning restore AddinTasks // Method execution contains call that will deadlock. (Test).

                    if (!result)
                    {
                        AuthenticationExpired();
                    }
                };

                // With the defaults the window opens at minute 20 and stays open until the expiry
                // timer closes it at minute 30.
                sessionSubscriptions.Add(Observable.Timer(DateTimeOffset.Now.Add(refreshWindow.Value)).Subscribe(x =>
                {
                    IsRefreshWindowOpen = true;
                }));

                // The flag is read as each request passes. The returned Task is not awaited.
                sessionSubscriptions.Add(requestStream.Where(x => IsRefreshWindowOpen).Subscribe(x => RefreshAuthentication()));
            });
        }

        public bool IsRefreshWindowOpen { get; private set; }

        public Func<Task> RefreshAuthentication { get; private set; }

        public void Dispose()
        {
            authTokenSubscription?.Dispose();
            sessionSubscriptions?.Dispose();
        }
    }
}
