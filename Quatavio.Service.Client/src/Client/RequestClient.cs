/*
 * Sends JSON requests synchronously on top of HttpClient and keeps session state between calls.
 * Execute builds each request from the common headers, the persistent header values captured from
 * earlier responses, an optional camel-cased JSON body and the default Authorization header. It
 * then blocks on SendAsync and wraps the reply in Response<T>. After each reply, values for the
 * names in PersistantHeaderKeys are refreshed, so a value the server returns is echoed on later
 * requests. ClearPersistanceHeader resets the Authorization header, the cookies for the
 * /extensions/ path and the stored persistent values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;
using log4net;
using Newtonsoft.Json;

namespace Quatavio.Service.Client.Client
{
    public class RequestClient : HttpClient, IRequestClient
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The leading slash makes this path replace any path in BaseAddress, so a base ending in
        /// /app/ still resolves to /extensions/ at the host root.
        /// </summary>
        private static readonly string QuatavioRelativePath = "/extensions/";

        private static readonly MediaTypeWithQualityHeaderValue AppJson = new MediaTypeWithQualityHeaderValue("application/json");
        /// <summary>
        /// Headers added to every request, keyed by header name. A later AddCommonHeader call with
        /// the same key replaces the earlier values.
        /// </summary>
        private Dictionary<string, ICollection<string>> CommonHeaderValues { get; } = new Dictionary<string, ICollection<string>>();
        /// <summary>
        /// Names of headers whose values are copied from responses and sent back on later requests.
        /// A value only appears once some response has carried that header.
        /// </summary>
        public List<string> PersistantHeaderKeys { get; set; } = new List<string>();
        private Dictionary<string, IEnumerable<string>> PersistantHeaderValues { get; } = new Dictionary<string, IEnumerable<string>>();
        
        /// <summary>
        /// The handler is kept so its CookieContainer can be read and changed later. baseAddress
        /// must be an absolute URI, or the Uri constructor throws.
        /// </summary>
        public RequestClient(HttpClientHandler handler, string baseAddress) : base(handler)
        {
            ClientHandler = handler;
            BaseAddress = new Uri(baseAddress);
        }

        HttpRequestHeaders IRequestClient.DefaultRequestHeaders => DefaultRequestHeaders;

        /// <summary>
        /// Throws KeyNotFoundException if no response has yet supplied that header. Otherwise
        /// returns the stored values as a new list.
        /// </summary>
        public ICollection<string> GetPersistentHeader(string key)
        {
            return PersistantHeaderValues[key].ToList();
        }

        protected HttpClientHandler ClientHandler { get; set; }

        /// <summary>
        /// Returns the JSESSIONID cookie value for the /extensions/ path, or an empty string when
        /// the handler has no cookies or none matches.
        /// </summary>
        public string SessionId()
        {
            var targetUri = new Uri(BaseAddress, QuatavioRelativePath);
            if (ClientHandler?.CookieContainer?.Count > 0)
            {
                var cookie = ClientHandler?.CookieContainer?.GetCookies(targetUri);
                if (cookie != null)
                {
                    foreach (Cookie c in cookie)
                    {
                        if (c.Name == "JSESSIONID") return c.Value;
                    }
                }

                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// A null token logs out by clearing all persistent state. An empty or whitespace token is
        /// rejected with ArgumentException.
        /// </summary>
        public void SetAuthentication(string authenticationToken)
        {
            if (authenticationToken == null)
            {
                ClearPersistanceHeader();
                return;
            }

            if (string.IsNullOrWhiteSpace(authenticationToken))
            {
                throw new ArgumentException("token provided is null or empty and cannot be valid");
            }

            Log.Debug("Setting Authentication");
            // The token goes into DefaultRequestHeaders, and Execute copies it onto each request
            // message.
            DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("DorriliaAuthToken", authenticationToken);
        }

        /// <summary>
        /// A null or empty name is ignored. The cookie is scoped to the /extensions/ path so that
        /// SessionId and ClearPersistanceHeader find it.
        /// </summary>
        public void AddCookie(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) return;
            var targetUri = new Uri(BaseAddress, QuatavioRelativePath);
            ClientHandler.CookieContainer.Add(targetUri, new Cookie(name,value));
        }

        /// <summary>
        /// Marks each cookie returned for the path as expired and forgets the persistent values.
        /// PersistantHeaderKeys itself is kept, so capture resumes on the next response.
        /// </summary>
        public void ClearPersistanceHeader()
        {
            DefaultRequestHeaders.Authorization = null;
            ClientHandler.CookieContainer
                    .GetCookies(new Uri(BaseAddress, QuatavioRelativePath)).Cast<Cookie>().ToList()
                    .ForEach(c => c.Expired = true);
            PersistantHeaderValues.Clear();
        }

        /// <summary>
        /// Blocks the calling thread on SendAsync(...).Result, so send failures surface as
        /// AggregateException. The response is returned without a status check, which is left to
        /// Response&lt;T&gt;.Data.
        /// </summary>
        public Response<T> Execute<T>(HttpMethod method, string requestUri, CancellationToken token,
            object content = null)
        {
            // The JSON Accept header is added once to the shared default headers, not per request.
            if (!DefaultRequestHeaders.Accept.Contains(AppJson))
            {
                DefaultRequestHeaders.Accept.Add(AppJson);
            }

            var request = new HttpRequestMessage(method, requestUri);

            foreach (var header in CommonHeaderValues)
            {
                if (!string.IsNullOrWhiteSpace(header.Key) 
                    && header.Value != null 
                    && header.Value.Count > 0)
                {
                    request.Headers.Add(header.Key, header.Value);
                }
            }

            // Persistent headers go on after the common ones, and AddPersistantKeys removes any
            // header with the same name first, so a persistent value wins over a common one.
            AddPersistantKeys(request);
            
            // A body is only sent for POST and PUT; content passed with other methods is not sent.
            // Null properties are omitted and property names are camel-cased.
            if (content != null)
                if (method == HttpMethod.Post || method == HttpMethod.Put)
                {
                    var jsonObjStr = JsonConvert.SerializeObject(content,
                        Formatting.None,
                        new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore,
                            ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
                        });
                    request.Content = new StringContent(jsonObjStr, Encoding.UTF8, "application/json");
                }

            Log.Debug(request);

            if (DefaultRequestHeaders.Authorization != null)
            {
                request.Headers.Authorization = DefaultRequestHeaders.Authorization;
            }

            var re = SendAsync(request, token).Result;

            Log.Debug($"response to {re.RequestMessage.RequestUri} was {re}");

            var response = new Response<T>(re);

            // Values are refreshed after every response, whatever its status code, so the next
            // request sends what this response returned.
            UpdatePersistantKeys(re);
            
            return response;
        }

        private void AddPersistantKeys(HttpRequestMessage request)
        {
            foreach (var key in PersistantHeaderKeys)
            {
                if (!PersistantHeaderValues.ContainsKey(key)) continue;

                if (request.Headers.Contains(key))
                {
                    request.Headers.Remove(key);
                }

                request.Headers.Add(key, PersistantHeaderValues[key]);
            }
        }

        /// <summary>
        /// Only keys listed in PersistantHeaderKeys are captured. A key missing from this response
        /// keeps its earlier value.
        /// </summary>
        private void UpdatePersistantKeys(HttpResponseMessage response)
        {
            foreach (var key in PersistantHeaderKeys)
            {
                if (response.Headers.Contains(key))
                {
                    PersistantHeaderValues[key] = response.Headers.GetValues(key);
                }
            }
        }
        
        /// <summary>
        /// Returns false and stores nothing for a blank key or a null or empty collection.
        /// Otherwise the caller's collection is stored by reference, so later changes to it show up
        /// in later requests.
        /// </summary>
        public bool AddCommonHeader(string key, ICollection<string> values)
        {
            if (string.IsNullOrWhiteSpace(key) || values == null || values.Count < 1)
            {
                return false;
            }

            CommonHeaderValues[key] = values;
            return true;
        }
    }
}
