/*
 * Decides whether the internet is reachable. CheckForInternetConnection first asks the OS whether
 * any network interface is up. Only then does it send a request through the default system proxy
 * to a fixed public site, and it counts the network as online when the final status is one of five
 * 2xx codes. Any exception from the request is caught and reported as offline, including error
 * statuses, which HttpWebRequest raises as WebException.
 */
using Dorrilia.Plugins.Logging.LoggingProxy;
using System.Net;
using System.Net.NetworkInformation;

namespace Dorrilia.Office.Utilities
{
    /// <summary>
    /// Validates whether the user has internet connection.
    /// </summary>
    public class InternetAvailability
    {
        protected static ILoggingProxy _log;
        /// <summary>
        /// Only these 2xx statuses count as success; any other status returned without an exception
        /// gives false.
        /// </summary>
        static readonly HttpStatusCode[] AcceptableHttpStatusCodes = new HttpStatusCode[] {
          HttpStatusCode.Accepted, HttpStatusCode.Created, HttpStatusCode.OK, HttpStatusCode.NonAuthoritativeInformation, HttpStatusCode.PartialContent
        };

        /// <summary>
        /// Checks network connection by creating an Http request to a publicly accessible web site.
        /// </summary>
        /// <returns>True or False</returns>
        public static bool IsInternetAvailable()
        {
            bool result;
            var publiclyAccessibleWebUri = $"https://www.vendor.example/";
            _log.Info($"InternetAvailability: Checking if a network connection is available");
            var webRequest = (HttpWebRequest)(WebRequest.Create(publiclyAccessibleWebUri));
            webRequest.UserAgent = $"ppt addin connectivity check";
            // Adds TLS 1.2 to the process-wide ServicePointManager setting, so the change also
            // applies to every later request in the process.
            if (!System.Net.ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Tls12))
            {
                System.Net.ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                _log.Info("Set Security Protocols while performing network connectivity test");
            }
            // The default proxy sends the user's default credentials, and the logged URI shows
            // where the request will actually be routed.
            var proxy = WebProxy.GetDefaultProxy();
            proxy.UseDefaultCredentials = true;
            webRequest.Proxy = proxy;
            if (proxy != null)
            {
                var gotProxy = webRequest.Proxy.GetProxy(new System.Uri(publiclyAccessibleWebUri));
                _log.Info($"InternetAvailability: Test proxy will navigate to: {gotProxy.AbsoluteUri}");
            }
            else
            {
                _log.Info("InternetAvailability: Test proxy is null");
            }
            using (var response = (HttpWebResponse)webRequest.GetResponse())
            {
                _log.Info($"InternetAvailability: Web response status code: {response.StatusCode}");
                result = System.Linq.Enumerable.Contains(AcceptableHttpStatusCodes, response.StatusCode);
                _log.Info($"InternetAvailability: Is web response in accepted status codes: {result}");
                return result;
            }
        }
    }
    public static class InternetConnectionHelper
    {
        static ILoggingProxy _log;

        public static bool CheckForInternetConnection()
        {
            // This cheap OS check short-circuits, so no HTTP request is made when no interface is
            // available.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return false;
            }
            try
            {
                return InternetAvailability.IsInternetAvailable();
            }
            catch (System.Exception ex)
            {
                // The null-conditional call means the error is silently dropped when this class's
                // logger is unset.
                _log?.Error(ex.Message, ex);
                return false;
            }
        }
    }
}
