/*
 * Wraps another service client so that its calls carry a token that is kept fresh and whose loss
 * is reported. Login posts Basic credentials to the login URL and hands the returned token to
 * SetAuthentication. SetAuthentication passes the token to the wrapped client and starts a
 * 30-minute expiry timer. Each service call first goes through WithMaintainConnection, which
 * starts a background refresh once the refresh interval has passed since the last token. A
 * successful refresh calls SetAuthentication again, which restarts the timer.
 * AuthenticationExpired fires when the timer runs out, or when a wrapped call returns a Gone
 * status.
 */
using Quatavio.Service.Client.BModel;
using Quatavio.Service.Client.ClientModel.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Quatavio.Service.Client
{
    public class AuthenticatingQuatavioServiceClient : IQuatavioServiceClient
    {
        /// <summary>
        /// Time after the last non-null token before AuthenticationExpired fires, so it has to
        /// exceed the refresh interval for a refresh to land first. Example: a token is set at
        /// minute 0 and a call at minute 21 starts a refresh. If the refresh succeeds the timer
        /// restarts; otherwise the event fires at minute 30.
        /// </summary>
        private static readonly TimeSpan QuatavioTimeout = TimeSpan.FromMinutes(30);
        /// <summary>
        /// Used when the constructor receives the default TimeSpan (zero), so a zero interval can't
        /// be requested.
        /// </summary>
        private static readonly TimeSpan DefaultRefreshInterval = TimeSpan.FromMinutes(20);

        /// <summary>
        /// Read straight from the wrapped client; this wrapper keeps no session of its own.
        /// </summary>
        public string SessionId
        {
            get => this.QuatavioServiceClient.SessionId;
        }

        private readonly IQuatavioServiceClient QuatavioServiceClient;

        private readonly HttpClient AuthenticationServer;
        /// <summary>
        /// Minimum age of the current token before a service call starts a refresh.
        /// </summary>
        private readonly TimeSpan RefreshInteval;

        private readonly string LoginUrl;
        private readonly string RefreshUrl;

        /// <summary>
        /// Cancels the pending expiry timer; it is replaced with a fresh source on every non-null
        /// SetAuthentication.
        /// </summary>
        private CancellationTokenSource cancelLogout;
        /// <summary>
        /// Local time of the last non-null token. Until a token is set it stays DateTime.MinValue,
        /// so the first service call also starts a refresh.
        /// </summary>
        private DateTime lastAuthenticated;
        /// <summary>
        /// Sent in the refresh request; it is null before login and after SetAuthentication(null).
        /// </summary>
        private string authenticationToken; 

        public event Action AuthenticationExpired;

        public AuthenticatingQuatavioServiceClient(IQuatavioServiceClient quatavioServiceClient, HttpClient authenticationServer, string loginUrl, string refreshUrl, TimeSpan refreshInteval = default(TimeSpan))
        {
            if (quatavioServiceClient == null)
            {
                throw new ArgumentNullException(nameof(quatavioServiceClient));
            }

            if (authenticationServer == null)
            {
                throw new ArgumentNullException(nameof(authenticationServer));
            }

            if (loginUrl == null)
            {
                throw new ArgumentNullException(nameof(loginUrl));
            }

            if (refreshUrl == null)
            {
                throw new ArgumentNullException(nameof(refreshUrl));
            }

            QuatavioServiceClient = quatavioServiceClient;
            AuthenticationServer = authenticationServer;

            // A default-valued argument (TimeSpan.Zero) means 20 minutes; any other value, even a
            // negative one, is used as given.
            RefreshInteval = refreshInteval == default(TimeSpan) ? DefaultRefreshInterval : refreshInteval;
            // The empty handler keeps the event non-null, so it can be invoked directly below and
            // passed as an Action to OnClientStatus without a null check.
            AuthenticationExpired += () => { };

            LoginUrl = loginUrl;
            RefreshUrl = refreshUrl;
        }

        public void SetAuthentication(string authenticationToken)
        {
            // A null token only clears the stored and wrapped token. It leaves the expiry timer
            // and lastAuthenticated as they were, so a pending expiry still fires.
            if (authenticationToken != null)
            {
                this.lastAuthenticated = DateTime.Now;
                // Cancelling the previous timer makes its continuation see IsCanceled and skip the
                // event, so only the newest token's timer can expire.
                cancelLogout?.Cancel();

                this.cancelLogout = new CancellationTokenSource();
                // The delay is not awaited: the method returns at once, and the continuation runs
                // either when 30 minutes pass or when the token is cancelled.
                Task.Delay(QuatavioTimeout, cancelLogout.Token).ContinueWith((task) =>
                {
                    if (!task.IsCanceled)
                    {
                        AuthenticationExpired();
                    }
                });
            }

            this.authenticationToken = authenticationToken;
            this.QuatavioServiceClient.SetAuthentication(authenticationToken);
        }

        public void AddCookie(string name, string value)
        {
            this.QuatavioServiceClient.AddCookie(name, value);
        }

        /// <summary>
        /// Returns whether the login endpoint answered with a 2xx status; only then is the token
        /// from the body applied. Example: user "a" and password "b" give the header "Basic YTpi".
        /// </summary>
        public async Task<bool> Login(string username, string password)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, LoginUrl);
            var bytes = Encoding.ASCII.GetBytes($"{username}:{password}");
            var base64 = Convert.ToBase64String(bytes);
            request.Headers.Add("Authorization", $"Basic {base64}");

            var response = await AuthenticationServer.SendAsync(request);
            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                var authorization = JsonConvert.DeserializeObject<Authorization>(content);
                SetAuthentication(authorization.tokenInfo.tokenValue);
            }

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Gives back the wrapped client at once, and a due refresh runs in the background, so the
        /// call in progress still goes out with the current token. With the 20-minute default, a
        /// call 21 minutes after the last token starts a refresh, while one at 19 minutes does not.
        /// </summary>
        private IQuatavioServiceClient WithMaintainConnection()
        {
            if (DateTime.Now - RefreshInteval > lastAuthenticated)
            {
                // The refresh is not awaited. A faulted or cancelled task, or a null token, leaves
                // the current token and timer untouched.
                this.GetNewToken().ContinueWith(newToken =>
                {
                    if (newToken.Status == TaskStatus.RanToCompletion && newToken.Result != null)
                    {
                        SetAuthentication(newToken.Result);
                    }
                });
            }

            return QuatavioServiceClient;
        }

        /// <summary>
        /// Exchanges the current token for a new one at the refresh URL. Only status 200 counts;
        /// any other status, including other 2xx codes such as 204, yields null.
        /// </summary>
        private async Task<string> GetNewToken () 
        {
            var request = new HttpRequestMessage(HttpMethod.Post, RefreshUrl);
            // The current token goes in the Authorization header under this custom scheme name
            // rather than Basic.
            request.Headers.Add("Authorization", $"DorriliaAuthToken {authenticationToken}");

            var response = await AuthenticationServer.SendAsync(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                return null;
            }

            var content = await response.Content.ReadAsStringAsync();
            var refreshResponse = JsonConvert.DeserializeObject<RefreshResponse>(content);
            return refreshResponse.tokenInfo.tokenValue;
        }

        /// <summary>
        /// Each service method below calls through WithMaintainConnection. When the wrapped
        /// response has status Gone, it raises AuthenticationExpired, then returns the same
        /// response unchanged.
        /// </summary>
        public ClientResponse<List<Workspace>> GetWorkspaces(CancellationToken token)
        {
            return WithMaintainConnection().GetWorkspaces(token).OnClientStatus(ClientStatus.Gone, AuthenticationExpired);
        }

        public ClientResponse<List<Model>> GetModels(Guid workspaceID, CancellationToken token)
        {
            return WithMaintainConnection().GetModels(workspaceID, token).OnClientStatus(ClientStatus.Gone, AuthenticationExpired);
        }

        public ClientResponse<User> GetUser(CancellationToken token)
        {
            return WithMaintainConnection().GetUser(token).OnClientStatus(ClientStatus.Gone, AuthenticationExpired);
        }

        public ClientResponse<Module> GetModule(Guid workspaceID, Guid modelId, long moduleId, CancellationToken token)
        {
            return WithMaintainConnection().GetModule(workspaceID, modelId, moduleId, token).OnClientStatus(ClientStatus.Gone, AuthenticationExpired);
        }

        public ClientResponse<List<Module>> GetModules(Guid workspaceID, Guid modelId, CancellationToken token)
        {
            return WithMaintainConnection().GetModules(workspaceID, modelId, token).OnClientStatus(ClientStatus.Gone, AuthenticationExpired);
        }

        public ClientResponse<QueryResults> CancelQueries(Guid workspaceID, Guid modelId, long moduleId, Guid queryId)
        {
            return WithMaintainConnection().CancelQueries(workspaceID, modelId, moduleId, queryId).OnClientStatus(ClientStatus.Gone, AuthenticationExpired);
        }

        public ClientResponse<QueryResult> CancelQuery(Guid workspaceID, Guid modelId, long moduleId, Guid queryId)
        {
            return WithMaintainConnection().CancelQuery(workspaceID, modelId, moduleId, queryId).OnClientStatus(ClientStatus.Gone, AuthenticationExpired);
        }

        public ClientResponse<QueryId> ExecuteMutation(Guid workspaceID, Guid modelId, long moduleId, Mutation query)
        {
            return WithMaintainConnection().ExecuteMutation(workspaceID, modelId, moduleId, query).OnClientStatus(ClientStatus.Gone, AuthenticationExpired);
        }

        public ClientResponse<QueryId> ExecuteMutations(Guid workspaceID, Guid modelId, long moduleId, params Mutation[] mutations)
        {
            return WithMaintainConnection().ExecuteMutations(workspaceID, modelId, moduleId, mutations).OnClientStatus(ClientStatus.Gone, AuthenticationExpired);
        }

        public ClientResponse<QueryId> ExecuteQueries(Guid workspaceID, Guid modelId, long moduleId, params Query[] queries)
        {
            return WithMaintainConnection().ExecuteQueries(workspaceID, modelId, moduleId, queries).OnClientStatus(ClientStatus.Gone, AuthenticationExpired);
        }

        public ClientResponse<QueryId> ExecuteQuery(Guid workspaceID, Guid modelId, long moduleId, Query query)
        {
            return WithMaintainConnection().ExecuteQuery(workspaceID, modelId, moduleId, query).OnClientStatus(ClientStatus.Gone, AuthenticationExpired);
        }

        public ClientResponse<Dimension> GetDimension(Guid workspaceID, Guid modelId, long moduleId, long dimensionId, CancellationToken token)
        {
            return WithMaintainConnection().GetDimension(workspaceID, modelId, moduleId, dimensionId, token).OnClientStatus(ClientStatus.Gone, AuthenticationExpired);
        }

        public ClientResponse<List<DimensionMember>> GetDimensionMembers(Guid workspaceID, Guid modelId, long moduleId, long dimensionId, CancellationToken token)
        {
            return WithMaintainConnection().GetDimensionMembers(workspaceID, modelId, moduleId, dimensionId, token).OnClientStatus(ClientStatus.Gone, AuthenticationExpired);
        }

        public ClientResponse<List<Dimension>> GetDimensions(Guid workspaceID, Guid modelId, long moduleId, CancellationToken token)
        {
            return WithMaintainConnection().GetDimensions(workspaceID, modelId, moduleId, token).OnClientStatus(ClientStatus.Gone, AuthenticationExpired);
        }

        public ClientResponse<List<LineItem>> GetLineItems(Guid workspaceID, Guid modelId, long moduleId, CancellationToken token)
        {
            return WithMaintainConnection().GetLineItems(workspaceID, modelId, moduleId, token).OnClientStatus(ClientStatus.Gone, AuthenticationExpired);
        }

        public ClientResponse<QueryResult> GetQueryResult(Guid workspaceID, Guid modelId, long moduleId, Guid queryId)
        {
            return WithMaintainConnection().GetQueryResult(workspaceID, modelId, moduleId, queryId).OnClientStatus(ClientStatus.Gone, AuthenticationExpired);
        }

        public ClientResponse<QueryResults> GetQueryResults(Guid workspaceID, Guid modelId, long moduleId, Guid queryId)
        {
            return WithMaintainConnection().GetQueryResults(workspaceID, modelId, moduleId, queryId).OnClientStatus(ClientStatus.Gone, AuthenticationExpired);
        }

        public ClientResponse<QueryResult> RunQuery(Guid workspaceID, Guid modelId, long moduleId, Query query, CancellationToken cancellationToken = default(CancellationToken))
        {
            return WithMaintainConnection().RunQuery(workspaceID, modelId, moduleId, query, cancellationToken).OnClientStatus(ClientStatus.Gone, AuthenticationExpired);
        }

        public ClientResponse<RefreshStatus> RefreshModule(Guid worksapceId, Guid modelId, long moduleId, CancellationToken token)
        {
            // This one returns the wrapped response as is, so a Gone status from RefreshModule
            // does not raise AuthenticationExpired.
            return WithMaintainConnection().RefreshModule(worksapceId, modelId, moduleId, token);
        }

        /// <summary>
        /// Body of a successful login. Json.NET fills these properties by matching JSON names, and
        /// only tokenInfo.tokenValue is read.
        /// </summary>
        internal class Authorization
        {
            public AuthMetadata meta { get; set; }
            public string status { get; set; }
            public string statusMessage { get; set; }
            public AuthTokenInfo tokenInfo { get; set; }
        }

        internal class AuthMetadata
        {
            public string validationUrl { get; set; }
        }
        internal class AuthTokenInfo
        {
            public string tokenId { get; set; }
            public string tokenValue { get; set; }
            public long expiresAt { get; set; }
            public string refreshTokenId { get; set; }
        }
        /// <summary>
        /// Body of a 200 refresh reply, filled through public fields; only tokenInfo.tokenValue is
        /// used.
        /// </summary>
        internal class RefreshResponse
        {
            public Meta meta;
            public string status;
            public string statusMessage;
            public TokenInfo tokenInfo;

            public class Meta
            {
                public string validationUrl;
            }

            public class TokenInfo
            {
                public string tokenId;
                public string tokenValue;
                public long expiresAt;
                public string refreshTokenId;
            }
        }
    }
}
