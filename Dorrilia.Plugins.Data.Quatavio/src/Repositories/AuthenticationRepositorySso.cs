/*
 * Signs a user in through a single sign-on page: the caller's cookie string is replayed on a GET,
 * any JavaScript redirect in the reply is followed by calling TryAuthenticate again, and the final
 * page is scraped with regular expressions for a token value, refresh token and validation URL.
 * TryInitialiseTokenFromResponse turns those into an AuthenticationToken, adds a customer ID read
 * from the auth client's cookie container, points RefreshClient at the validation host and
 * publishes the token through TokenObserver. While a call runs, a certificate check is attached to
 * the process-wide ServicePointManager callback and then detached.
 */
using RestSharp;
using RestSharp.Deserializers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.Plugins.Data.Quatavio.Serialisation;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;

namespace Dorrilia.Plugins.Data.Quatavio.Repositories
{
    /// <summary>
    /// Manages a user's authentication with Dorrilia's data hub.
    /// </summary>
    public class AuthenticationRepositorySso : AuthenticationRepository_Base, IAuthenticationSsoRepository
    {
        IRestClient _authClient;

        /// <summary>
        /// Initialises <see cref="AuthenticationRepositorySso"/>.
        /// </summary>
        /// <param name="authClient">Used to communicate with Dorrilia authentication end point.</param>
        public AuthenticationRepositorySso(IRestClient authClient, Action<string> traceLogger = default) : base(traceLogger) =>
            _authClient = authClient ?? throw new ArgumentNullException(nameof(authClient));

        /// <summary>
        /// Cookie read from the auth client's container after sign-in; its value becomes the
        /// token's CustomerID.
        /// </summary>
        const string CustomerIDCookieName = "AP_CUST_ID";

        /// <summary>
        /// Parses "name=value;name2=value2" text, for example "a=1;b=x=y;c" gives a="1", b="x=y"
        /// and c with an empty value.
        /// </summary>
        private static IEnumerable<Cookie> DeserialiseCookies(String cookieString)
        {
            var cookies = cookieString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var cookie in cookies)
            {
                // Splitting into at most two parts keeps any later '=' in the value; an entry of
                // only "=" yields no parts and is skipped.
                var cookieParts = cookie.Split(new[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);

                if (cookieParts.Length == 1)
                {
                    yield return new Cookie(cookieParts[0].Trim(), String.Empty);
                }
                else if (cookieParts.Length > 1) // Remainder of cookie string is interpreted as cookie value when the value contains '='.
                {
                    yield return new Cookie(cookieParts[0].Trim(), cookieParts[1].Trim());
                }
            }
        }

        /// <summary>
        /// Rebuilds the cookie string from the cookies this request carried, so the next redirect
        /// hop is sent the same set.
        /// </summary>
        private static String SerialiseCookies(IRestRequest request) =>
            String.Join(";", request.Parameters.Where(x => x.Type == ParameterType.Cookie).Select(x => String.Format("{0}={1}", x.Name, x.Value)));

        public async Task<Boolean> TryAuthenticate(Uri uri, String cookies, CancellationToken cancellationToken = default)
        {
            if (uri == null) { throw new ArgumentNullException(nameof(uri)); }
            if (cookies == null) { throw new ArgumentNullException(nameof(cookies)); }

            try
            {
                // Multicast add; the finally block removes one copy, so nested redirect calls each
                // add and remove their own copy.
                ServicePointManager.ServerCertificateValidationCallback += RequireValidCertificate;

                // BaseUrl tracks the latest hop, and TryGetCustomerIDFromCookies later reads
                // cookies for this URL.
                _authClient.BaseUrl = uri;
                IRestRequest request = new RestRequest(uri.OriginalString, Method.GET);
                foreach (var cookie in DeserialiseCookies(cookies))
                {
                    request = request.AddCookie(cookie.Name, cookie.Value);
                }

                // Cancellation is reported as a false result rather than an exception, here and at
                // the later checks.
                if (cancellationToken.IsCancellationRequested) { return false; }

                var response = await _authClient.ExecuteTaskAsync(request, cancellationToken);
                // A failed or non-success response also yields false.
                if (!response.IsSuccessful) { return false; }

                if (cancellationToken.IsCancellationRequested) { return false; }

                // Redirect pages carry no token, so the hop's target is fetched in a further call.
                if (TryGetJavaScriptRedirect(response.Content, out var redirectURI))
                {
                    var receivedCookies = SerialiseCookies(request);

                    return await TryAuthenticate(redirectURI, receivedCookies, cancellationToken);
                }

                if (cancellationToken.IsCancellationRequested) { return false; }

                // Whatever page has no redirect is treated as the final sign-in page.
                return TryInitialiseTokenFromResponse(response.Content);
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback -= RequireValidCertificate;
            }
        }

        /// <summary>
        /// Reads the token from the final sign-in page (as fetched here or shown by the browser) and publishes it.
        /// </summary>
        public Boolean TryInitialiseTokenFromResponse(String content)
        {
            // Succeeds only when the token, refresh token and validation URL are all present in
            // the content.
            if (TryGetAuthenticationToken(content, out var authToken, out var RefreshURL))
            {
                // Register for updates from this point onwards.
                if (TryGetCustomerIDFromCookies(_authClient, out var customerID))
                {
                    authToken.CustomerID = customerID;
                }

                // Replaced on every successful call with a client for the validation host that has
                // JSON handling and an empty cookie container.
                this.RefreshClient = new RestClient(RefreshURL);
                this.RefreshClient.AddHandler("application/json", NewtonsoftJsonSerializer.Instance);
                this.RefreshClient.CookieContainer = new CookieContainer();

                // RefreshClient is assigned before the token is published.
                TokenObserver.OnNext(authToken);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Matches only a page that opens with &lt;html&gt; and a script assigning
        /// window.location.href a double-quoted value, capturing up to the next quote.
        /// </summary>
        private static readonly Regex JavaScriptRedirectPattern = new Regex("<html>\\s*<script>\\s*window\\.location\\.href\\s*=\\s*\"([^\"]+)\"",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private static readonly Regex AuthTokenPattern = new Regex("\"tokenvalue\"\\s*:\\s*\"([^\"]+)\"",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Accepts both "refreshToken" and "refreshTokenId" keys, in any letter case.
        /// </summary>
        private static readonly Regex RefreshTokenPattern = new Regex("\"refreshtoken(?:id)?\"\\s*:\\s*\"([^\"]+)\"",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private static readonly Regex RefreshURLPattern = new Regex("\"validationurl\"\\s*:\\s*\"([^\"]+)\"",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private static Boolean TryGetJavaScriptRedirect(String content, out Uri uri)
        {
            uri = null;

            var m = JavaScriptRedirectPattern.Match(content);
            if (!m.Success) { return false; }

            var value = m.Groups[1].Value;
            // Returns false if the captured value is not an absolute URI.
            return Uri.TryCreate(value, UriKind.Absolute, out uri);
        }

        private static Boolean TryGetAuthenticationToken(String content, out AuthenticationToken token, out String refreshURL)
        {
            token = null;
            refreshURL = String.Empty;

            // When a key appears more than once, the first match is used.
            var m = AuthTokenPattern.Match(content);
            if (!m.Success) { return false; }

            var r = RefreshTokenPattern.Match(content);
            if (!r.Success) { return false; }

            var s = RefreshURLPattern.Match(content);
            if (!s.Success) { return false; }

            var authToken = m.Groups[1].Value;
            var refreshToken = r.Groups[1].Value;
            refreshURL = ExtractDomain(s.Groups[1].Value);

            token = new AuthenticationToken
            {
                Value = authToken,
                RefreshID = refreshToken
            };

            return true;
        }

        private static String ExtractDomain(String url)
        {
            if (!url.Contains("://")) // Need to seed URL with a scheme in order to build complete URI.
            {
                url = "https://" + url;
            }

            return String.Format("https://{0}", new Uri(url).Host);
        }

        private static Boolean TryGetCustomerIDFromCookies(IRestClient client, out String customerID)
        {
            customerID = null;

            // Null when the client or its cookie container is missing, which is reported as false.
            var cookies = client?.CookieContainer?.GetCookies(client.BaseUrl);
            if (cookies == null) { return false; }

            var customerIDCookie = cookies[CustomerIDCookieName]?.Value;
            if (customerIDCookie == null) { return false; }

            // Begins with "; these need to be removed for use as custID path component on token refresh requests.
            customerIDCookie = customerIDCookie.Replace("\"", String.Empty);
            customerID = customerIDCookie;
            return true;
        }

        /// <summary>
        /// Accepts a server certificate only when the TLS handshake reported no policy errors at
        /// all.
        /// </summary>
        private static readonly RemoteCertificateValidationCallback RequireValidCertificate = (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
    }
}
