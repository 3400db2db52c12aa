using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;

namespace Dorrilia.Plugins.Data.Quatavio.Repositories
{
    /// <summary>
    /// Manages a user's authentication with Dorrilia's data hub.
    /// </summary>
    public class AuthenticationRepositoryBasic : AuthenticationRepository_Base, IAuthenticationBasicRepository
    {
        private readonly IRestClient AuthClient;

        /// <summary>
        /// Initialises <see cref="AuthenticationRepositoryBasic"/>.
        /// </summary>
        /// <param name="authClient">Used to communicate with Dorrilia authentication end point.</param>
        public AuthenticationRepositoryBasic(IRestClient authClient, Action<string> traceLogger = default) : base (authClient, traceLogger) =>
            AuthClient = authClient;

        internal const string AuthenticationRelativeUrl = @"token/authenticate";

        /// <summary>
        /// Attempts to authenticate with Dorrilia data hub.
        /// </summary>
        public async Task<Boolean> TryAuthenticate(String username, String password, CancellationToken cancellationToken = default)
        {
            if (username == null) { throw new ArgumentNullException(nameof(username)); }
            if (password == null) { throw new ArgumentNullException(nameof(password)); }

            // Sets the credentials on the shared client, so every later request on it sends them
            // too.
            AuthClient.Authenticator = new TokenKeepingAuthenticator(new HttpBasicAuthenticator(username, password));

            var request = new RestRequest(AuthenticationRelativeUrl, Method.POST);

            var response = await AuthClient.ExecuteTaskAsync<AuthenticationResult>(request, cancellationToken);

            // A completed 401 means the credentials were rejected, so this returns false instead
            // of throwing. Network failures are left to IsOk below.
            if (response.ResponseStatus == ResponseStatus.Completed && response.StatusCode == HttpStatusCode.Unauthorized)
                { return false; }

            // Success is 201 Created, not 200.
            if (!response.IsOk(out Exception exception, HttpStatusCode.Created)) { throw exception; }
            // Checked before the token is published, so observers never receive a token with a
            // null value.
            if (response?.Data?.AuthenticationToken?.Value == null) { throw new NullReferenceException($"{nameof(response.Data.AuthenticationToken)}.{nameof(response.Data.AuthenticationToken.Value)} was null"); }
            
            // Tells subscribers a new token is available; true is returned only after they have
            // been told.
            TokenObserver.OnNext(response.Data.AuthenticationToken);
            
            return true;
        }

        /// <summary>
        /// RestSharp 106.15's basic authenticator replaces an Authorization header already on the request
        /// (106.6 kept it), which would send the credentials instead of the token on refresh.
        /// </summary>
        private class TokenKeepingAuthenticator : IAuthenticator
        {
            private readonly IAuthenticator Basic;
            public TokenKeepingAuthenticator(IAuthenticator basic) => Basic = basic;
            public void Authenticate(IRestClient client, IRestRequest request)
            {
                if (!request.Parameters.Exists(p => p.Type == ParameterType.HttpHeader && p.Name == "Authorization")) { Basic.Authenticate(client, request); }
            }
        }
    }
}
