/*
 * Exchanges OAuth authorization codes and refresh tokens for tokens at one token endpoint, and
 * publishes each new token through the base's TokenObserver. TryAuthenticate and
 * RefreshAuthentication each post a form to the same path and differ in grant_type. Each logs the
 * request and the response through TraceLogger, and on a 200 response deserializes the body with
 * JsonConvert into the nested response models. ConvertToTokenInfo then reduces that response to an
 * AuthenticationToken. Both methods return only a bool, so callers receive the token itself only
 * through the observer.
 */
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrilia.Plugins.Data.Quatavio.Repositories
{
    public class AuthenticationRepositoryUniversalLogin
       : AuthenticationRepository_Base, IAuthenticationRepositoryUniversalLogin
    {
        /// <summary>
        /// Sent as client_id on both the code exchange and the refresh.
        /// </summary>
        private readonly string _clientId;
        /// <summary>
        /// The same client is also handed to the base. Its BaseUrl is the root that the token path
        /// is resolved against.
        /// </summary>
        private readonly IRestClient _authClient;
        /// <summary>
        /// Both grants post to one path and differ only in grant_type. Because the path starts with
        /// a slash, resolving it against BaseUrl replaces any path the base URL has, so a base
        /// ending in a segment such as /api loses that segment.
        /// </summary>
        private const string AuthenticationRelativeUrl = "/oauth/token";
        private const string AuthenticationRefreshRelativeUrl = "/oauth/token";

        public AuthenticationRepositoryUniversalLogin(IRestClient authClient, string clientId, Action<string> traceLogger = default)
            : base(authClient, traceLogger)
        {
            _clientId = clientId;
            _authClient = authClient;
            // RefreshClient, a base member, is pointed at this same client.
            RefreshClient = authClient;
        }


        /// <summary>
        /// Runs the OAuth authorization-code exchange with a PKCE code_verifier; code and
        /// redirect_uri must be the values from the authorization step. Only HTTP 200 publishes a
        /// token and returns true. Any other status returns false and publishes nothing.
        /// </summary>
        public async Task<bool> TryAuthenticate(string codeVerifier, string code, string redirectUri, CancellationToken cancellationToken = default)
        {
            var request = new RestRequest(new Uri(_authClient.BaseUrl, AuthenticationRelativeUrl), Method.POST);
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddHeader("X-AUTH-TOKEN", "true");
            request.AddParameter("grant_type", "authorization_code");
            request.AddParameter("code_verifier", codeVerifier);
            request.AddParameter("code", code);
            request.AddParameter("redirect_uri", redirectUri);
            request.AddParameter("client_id", _clientId);
            TraceLogger(BuildLog(request));
            var response = await _authClient.ExecutePostTaskAsync(request, cancellationToken);
            TraceLogger(BuildLog(response));
            if (response.StatusCode == HttpStatusCode.OK)
            {
                //Deserialize token info
                var token = JsonConvert.DeserializeObject<TokenValidationResponse>(response.Content);
                TokenObserver.OnNext(ConvertToTokenInfo(token));

                return true; ;
            }

            return false;

        }

        /// <summary>
        /// Mutates the deserialized token in place: it fills ExpiresAt and RefreshTokenId, which
        /// the nested token does not carry itself. A response without dorrilia_token or tokenInfo
        /// throws NullReferenceException here.
        /// </summary>
        private AuthenticationToken ConvertToTokenInfo(TokenValidationResponse tokenResponse)
        {
            //Update token expiration time
            tokenResponse.DorriliaToken.TokenInfo.ExpiresAt = ConvertFromEpochTime(tokenResponse.DorriliaToken.TokenInfo.ExpiresAtLong);
            tokenResponse.DorriliaToken.TokenInfo.RefreshTokenId = tokenResponse.RefreshToken;
            var tokenInfo = tokenResponse.DorriliaToken.TokenInfo;
            return new AuthenticationToken { ID = tokenInfo.TokenId, Value = tokenInfo.TokenValue, Expiry = tokenInfo.ExpiresAt, RefreshID = tokenInfo.RefreshTokenId };
        }

        /// <summary>
        /// Treats the value as milliseconds since the Unix epoch, and the resulting DateTime has
        /// Kind Unspecified. Example: 90000 gives the epoch plus one minute thirty seconds.
        /// </summary>
        private DateTime ConvertFromEpochTime(long milliseconds)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);

            return epoch.AddMilliseconds(milliseconds);
        }

        /// <summary>
        /// Declared with new, so it hides the base method. A call through a base-typed reference
        /// runs the base version, not this one.
        /// </summary>
        public new async Task<bool> RefreshAuthentication(AuthenticationToken token, CancellationToken cancellationToken = default)
        {
            // Checked first because the Uri built below needs a base.
            if (_authClient.BaseUrl == null)
            {
                throw new ArgumentNullException("Authentication Client is not initialized", new Exception());
            }

            var request = new RestRequest(new Uri(_authClient.BaseUrl, AuthenticationRefreshRelativeUrl), Method.POST);
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddHeader("X-AUTH-TOKEN", "true");
            request.AddParameter("grant_type", "refresh_token");
            request.AddParameter("client_id", _clientId);
            // Sends RefreshTokenId, or TokenId when RefreshTokenId is null or empty.
            request.AddParameter("refresh_token", (string.IsNullOrEmpty(token.RefreshTokenId)) ? token.TokenId : token.RefreshTokenId);
            
            TraceLogger(BuildLog(request));
            var response = await _authClient.ExecutePostTaskAsync(request, cancellationToken);
            TraceLogger(BuildLog(response));

            // As with the code exchange, only 200 publishes the new token and returns true.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                //Deserialize token info
                var validationResponse = JsonConvert.DeserializeObject<TokenValidationResponse>(response.Content);
                TokenObserver.OnNext(ConvertToTokenInfo(validationResponse));
                return true;
            }

            return false;
        }

        #region Response Models

        public class Meta
        {
            [JsonProperty("validationUrl")]
            public string ValidationUrl { get; set; }
        }

        /// <summary>
        /// ExpiresAt has no JSON name. ConvertToTokenInfo fills it from ExpiresAtLong, the epoch
        /// milliseconds read from expiresAt.
        /// </summary>
        public class TokenInfo : IAuthenticationToken
        {
            [JsonProperty("tokenId")]
            public string TokenId { get; set; }

            [JsonProperty("tokenValue")]
            public string TokenValue { get; set; }

            public DateTime ExpiresAt { get; set; }

            [JsonProperty("expiresAt")]
            public long ExpiresAtLong { get; set; }

            [JsonProperty("refreshTokenId")]
            public string RefreshTokenId { get; set; }
        }

        private class DorriliaToken
        {
            [JsonProperty("status")]
            public string Status { get; set; }

            [JsonProperty("statusMessage")]
            public string StatusMessage { get; set; }

            [JsonProperty("meta")]
            public Meta Meta { get; set; }

            [JsonProperty("tokenInfo")]
            public TokenInfo TokenInfo { get; set; }
        }

        /// <summary>
        /// Of these fields, only refresh_token and dorrilia_token are read by ConvertToTokenInfo.
        /// </summary>
        private class TokenValidationResponse
        {
            [JsonProperty("access_token")]
            public string AccessToken { get; set; }

            [JsonProperty("id_token")]
            public string IdToken { get; set; }

            [JsonProperty("refresh_token")]
            public string RefreshToken { get; set; }

            [JsonProperty("scope")]
            public string Scope { get; set; }

            [JsonProperty("expires_in")]
            public int ExpiresIn { get; set; }

            [JsonProperty("token_type")]
            public string TokenType { get; set; }

            [JsonProperty("dorrilia_token")]
            public DorriliaToken DorriliaToken { get; set; }
        }

        #endregion

    }
}
