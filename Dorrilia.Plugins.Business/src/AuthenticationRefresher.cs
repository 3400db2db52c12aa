/*
 * Tracks the lifetime of each authentication token that the repository's TokenStream emits, and
 * refreshes or expires it. Every new token starts a session made of three subscriptions: an expiry
 * timer, a refresh-window timer and a watch on outgoing requests. Once the refresh window opens,
 * ShouldRefreshToken becomes true. The next request or RefreshTokenMessage then calls
 * RefreshAuthentication, and so does the timer itself when KeepAlive is set. A refresh or an
 * expiry disposes the session, and only the next token from TokenStream starts another. With the
 * defaults, a token emitted at T becomes due for refresh at T+20 minutes and expires at T+30
 * minutes unless it has been refreshed first.
 */
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Plugins.Business.Messages;
using Dorrilia.Plugins.Data.Repositories;
using RestSharp;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrilia.Plugins.Business
{
    /// <summary>Class to manage lifecycle of an authentication token.</summary>
    public class AuthenticationRefresher : IDisposable
    {
        #region Properties

        /// <summary>A value indicating whether this token needs to be refreshed.</summary>
        public bool ShouldRefreshToken { get; private set; }
        /// <summary>A refresh function that will update the token.</summary>
        /// <remarks>When called, this function invalidates the term of previous token, and starts a new one.</remarks>
        public Func<Task> RefreshAuthentication { get; private set; }
        /// <summary>A value indicating whether requests should automatically refresh the associated token.</summary>
        public bool KeepAlive { get; private set; }

        #endregion Properties

        #region Fields

        /// <summary>Action invoked when a token lifetime expires.</summary>
        public event Action AuthenticationExpired = () => { };

        private readonly IReactiveMessageQueue _messageQueue;
        private readonly IDisposable _authTokenSubscription;
        /// <summary>
        /// Holds the timers and request watch of the current token only; it is disposed and
        /// replaced each time TokenStream emits.
        /// </summary>
        private CompositeDisposable _sessionSubscriptions;

        #endregion Fields

        #region Constructors

        /// <summary>Instantiates this component.</summary>
        /// <param name="authenticationRepo"></param>
        /// <param name="requestStream"></param>
        /// <param name="messageQueue"></param>
        /// <param name="quatavioTimeout"></param>
        /// <param name="refreshWindow"></param>
        internal AuthenticationRefresher(IAuthenticationRepository authenticationRepo,
                                        IObservable<IRestRequest> requestStream,
                                        IReactiveMessageQueue messageQueue,
                                        TimeSpan? quatavioTimeout = null,
                                        TimeSpan? refreshWindow = null) : this(authenticationRepo, requestStream, messageQueue, () => quatavioTimeout ?? TimeSpan.FromMinutes(30), () => refreshWindow ?? TimeSpan.FromMinutes(20))
        {
        }

        /// <summary>Instantiates this component.</summary>
        /// <param name="authenticationRepo"></param>
        /// <param name="requestStream"></param>
        /// <param name="messageQueue"></param>
        /// <param name="quatavioTimeout"></param>
        /// <param name="refreshWindow"></param>
        public AuthenticationRefresher(IAuthenticationRepository authenticationRepo,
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

            //react to the refresh token message, if needed.
            _messageQueue.MessageStream<RefreshTokenMessage>()
                .Subscribe(_ =>
                {
                    // The flag is true only between the opening of the refresh window and the next
                    // refresh or expiry, so this message is ignored at any other time.
                    if (ShouldRefreshToken)
                    {
                        RefreshAuthentication();
                    }
                });

            _messageQueue.MessageStream<KeepAuthenticatedMessage>()
                .Subscribe(message =>
                {
                    KeepAlive = message.KeepAlive;
                });

            // Stays a no-op until the first token arrives, because there is nothing to refresh
            // yet.
            RefreshAuthentication = () => Task.CompletedTask;

            _authTokenSubscription = authenticationRepo.TokenStream
                .Subscribe(token =>
                {
                    // Ends the previous token's timers and request watch, so that a stale session
                    // cannot expire or refresh the new token.
                    _sessionSubscriptions?.Dispose();
                    _sessionSubscriptions = new CompositeDisposable();
                    _sessionSubscriptions.Add(Observable.Timer(DateTimeOffset.Now.Add(quatavioTimeout())).Subscribe(_ =>
                    {
                        ShouldRefreshToken = false;
                        // Also stops the refresh-window timer and the request watch, so that no
                        // refresh is attempted on an expired token.
                        _sessionSubscriptions.Dispose();
                        AuthenticationExpired();
                    }));

                    // Replaced for each token, so the closure always refreshes the token that
                    // started the current session.
                    RefreshAuthentication = async () =>
                    {
                        // The flag is cleared before the await, so requests that arrive while the
                        // refresh is running do not start a second one.
                        ShouldRefreshToken = false;
                        // Cancels the expiry timer, so a refresh that is in progress or has
                        // succeeded is not later reported as expired.
                        _sessionSubscriptions.Dispose();
                        bool hasRefreshed = false;
                        try
                        {
                            hasRefreshed = await authenticationRepo.RefreshAuthentication(token, CancellationToken.None);
                        }
                        catch
                        {
                        }
                        // Both a false result and a swallowed exception end up here and raise
                        // AuthenticationExpired.
                        if (!hasRefreshed)
                        {
                            AuthenticationExpired();
                        }
                    };

                    _sessionSubscriptions.Add(Observable.Timer(DateTimeOffset.Now.Add(refreshWindow())).Subscribe(_ =>
                    {
                        ShouldRefreshToken = true;
                        // Without KeepAlive, the refresh waits for the next request or
                        // RefreshTokenMessage. If none arrives before the expiry timer fires, the
                        // token expires.
                        if (KeepAlive)
                        {
                            RefreshAuthentication();
                        }
                    }));

                    //keep an eye on the stream
                    _sessionSubscriptions.Add(requestStream
                        .Where(_ => ShouldRefreshToken)
                        .Subscribe(_ =>
                        {
                            RefreshAuthentication();
                        }));
                });
        }
        #endregion Constructors

        #region IDisposable Members

        /// <summary>Cleanup connections</summary>
        public void Dispose()
        {
            // Disposes only the token subscription and the current session.
            _authTokenSubscription?.Dispose();
            _sessionSubscriptions?.Dispose();
        }

        #endregion IDisposable Members
    }
}
