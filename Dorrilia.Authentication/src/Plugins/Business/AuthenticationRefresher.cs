/*
 * Watches the repository's token stream and, for each token, arms a session of three
 * subscriptions: a timer that ends it, a timer that opens the refresh window, and a filter on
 * outgoing requests that refreshes while the window is open. RefreshAuthentication is rebuilt for
 * each token to refresh that token, and a RefreshTokenMessage on the queue also calls it while the
 * window is open. A new token disposes the previous session first, so earlier timers and filters
 * stop. Session expiry, or a refresh that fails or throws, raises AuthenticationExpired.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Dorrilia.Plugins.Business.Messages;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.CoreLib.Interfaces;
using RestSharp;

namespace Dorrilia.Plugins.Business
{
    /// <summary>
    /// For each token: the session expires after quatavioTimeout, 30 minutes by default. After
    /// refreshWindow, 20 minutes by default, the next request or RefreshTokenMessage triggers one
    /// refresh.
    /// </summary>
    public class AuthenticationRefresher : IDisposable
    {
        private readonly IReactiveMessageQueue _messageQueue;
        /// <summary>
        /// With the defaults, the refresh window opens 10 minutes before the session would expire
        /// (30 minus 20).
        /// </summary>
        private const double quatavioTimeoutMinutes = 30;
        private const double refreshWindowMinutes = 20;
        private IDisposable authTokenSubscription;
        private CompositeDisposable sessionSubscriptions;

        #region Ctor
        public AuthenticationRefresher(
            IAuthenticationRepository authenticationRepo,
            IObservable<IRestRequest> requestStream,
            IReactiveMessageQueue messageQueue,
            TimeSpan? quatavioTimeout = null,
            TimeSpan? refreshWindow = null)
            : this(authenticationRepo,
                requestStream,
                messageQueue,
                () => quatavioTimeout ?? TimeSpan.FromMinutes(quatavioTimeoutMinutes),
                () => refreshWindow ?? TimeSpan.FromMinutes(refreshWindowMinutes))
        {
        }

        /// <summary>
        /// The functions are called again for each token, so the durations can differ between
        /// sessions.
        /// </summary>
        public AuthenticationRefresher(
            IAuthenticationRepository authenticationRepo,
            IObservable<IRestRequest> requestStream,
            IReactiveMessageQueue messageQueue,
            Func<TimeSpan> quatavioTimeout,
            Func<TimeSpan> refreshWindow)
        {
            if (authenticationRepo == null)
            {
                throw new ArgumentNullException(nameof(authenticationRepo));
            }

            if (requestStream == null)
            {
                throw new ArgumentNullException(nameof(requestStream));
            }

            _messageQueue = messageQueue;
            // Before the first token, ShouldRefreshToken is false and RefreshAuthentication is a
            // no-op, so early messages do nothing.
            messageQueue.MessageStream<RefreshTokenMessage>().Subscribe(_ =>
            {
                if(ShouldRefreshToken)
                {
                    RefreshAuthentication();
                }
            });

            RefreshAuthentication = () => Task.CompletedTask;
            authTokenSubscription = authenticationRepo.TokenStream.Subscribe(token =>
            {
                sessionSubscriptions?.Dispose();
                sessionSubscriptions = new CompositeDisposable();
                // Deadlines are absolute and taken when the token arrives: a token received at
                // time T expires at T plus 30 minutes by default.
                sessionSubscriptions.Add(Observable.Timer(DateTimeOffset.Now.Add(quatavioTimeout())).Subscribe(_ =>
                {
                    ShouldRefreshToken = false;
                    sessionSubscriptions.Dispose();
                    AuthenticationExpired();
                }));


                // The flag is cleared and the session disposed before the await, so further
                // requests and timers cannot start a second refresh or an expiry while this one
                // runs.
                RefreshAuthentication = async () =>
                {
                    ShouldRefreshToken = false;
                    sessionSubscriptions.Dispose();
                    bool refreshed;
                    try
                    {
                        refreshed = await authenticationRepo.RefreshAuthentication(token);
                    }
                    catch (Exception)
                    {
                        refreshed = false;
                    }

                    // After a successful refresh, no session is armed until TokenStream emits
                    // again.
                    if (!refreshed)
                    {
                        AuthenticationExpired();
                    }
                };

                sessionSubscriptions.Add(Observable.Timer(DateTimeOffset.Now.Add(refreshWindow())).Subscribe(_ =>
                {
                    ShouldRefreshToken = true;
                }));

                // The returned Task is not awaited.
                sessionSubscriptions.Add(requestStream
                    .Where(_ => ShouldRefreshToken)
                    .Subscribe(_ =>
                    {
                        RefreshAuthentication();
                    })
                );
            });
        }
        #endregion

        #region Properties
        public event Action AuthenticationExpired = () => { };

        public bool ShouldRefreshToken { get; private set; }

        public Func<Task> RefreshAuthentication { get; private set; }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            authTokenSubscription?.Dispose();
            sessionSubscriptions?.Dispose();
        }
        #endregion
    }
}
