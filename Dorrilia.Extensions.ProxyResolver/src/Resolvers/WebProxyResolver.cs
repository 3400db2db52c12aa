/*
 * Chooses an IWebProxy for outgoing requests from the injected settings' mode: none, the system
 * proxy for the URL, a named entry from the settings, or the default legacy proxy. ResolveProxy
 * dispatches on SelectedProxy, and each branch that builds a proxy gives it the process's default
 * network credentials and logs through the injected logging proxy. Null is returned when no proxy
 * applies. Settings is read on every call, so reassigning it changes later resolutions.
 */
namespace Dorrilia.Extensions.ProxyResolver.Resolvers
{
    using Dorrilia.Extensions.ProxyResolver.Enum;
    using Dorrilia.Extensions.ProxyResolver.Settings;
    using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
    using global::System;
    using global::System.Linq;
    using global::System.Net;
    using Interfaces;

    public class WebProxyResolver : IProxyResolver
    {
        private readonly ILoggingProxy<WebProxyResolver> _loggingProxy;

        public WebProxyResolver(
            Interfaces.IProxyResolverSettings settings,
            ILoggingProxy<WebProxyResolver> loggingProxy)
        {
            _loggingProxy = loggingProxy;
            Settings = settings;
        }

        public Interfaces.IProxyResolverSettings Settings { get; set; }

        /// <summary>
        /// True only when the mode is Override, the chosen name is not blank, and an entry's Name
        /// equals it exactly, since == compares case-sensitively.
        /// </summary>
        public bool IsNamedProxyConfigured
        {
            get
            {
                // If these setting are null or unexpected then we have not configured the Named Proxy
                if (Settings.SelectedProxy != SelectedProxy.Override)
                    return false;

                if (string.IsNullOrWhiteSpace(Settings.SelectedOverrideProxyName))
                    return false;

                // if the name not matched configured named override
                return Settings.OverrideProxies
                           .FirstOrDefault(p => p.Name == Settings.SelectedOverrideProxyName) != null;
            }
        }

        /// <summary>
        /// IProxyResolver implementation used to resolve a proxy to use for a given URL
        /// </summary>
        public IWebProxy ResolveProxy(string url)
        {
            // The default branch covers Legacy and any value outside the enum; Override throws
            // InvalidOperationException when IsNamedProxyConfigured is false.
            switch (Settings.SelectedProxy)
            {
                case SelectedProxy.None:
                    return null;
                case SelectedProxy.System:
                    return GetSystemProxy(url);

                case SelectedProxy.Override:
                    return GetNamedProxy();
                default:
                    return GetLegacyProxy();
            }
        }

        private IWebProxy GetNamedProxy()
        {
            if (!IsNamedProxyConfigured)
                throw new InvalidOperationException($"Named Proxy is not Configured, {Settings}");

            var selectedNamedOverrideProxy = Settings.OverrideProxies
                .FirstOrDefault(p => p.Name == Settings.SelectedOverrideProxyName);

            if (selectedNamedOverrideProxy == null)
                throw new InvalidOperationException($"Failed To Get Named Proxy, {Settings}");

            _loggingProxy.Info($"GetNamedProxy : configuring proxy with Named Proxy: {selectedNamedOverrideProxy.Name}");

            var address = selectedNamedOverrideProxy.Address;

            // Port 0 leaves Address as written; otherwise an Address ending in '/' has that slash
            // trimmed before ':' and the port are appended, as with port 8080 giving ':8080'.
            if (selectedNamedOverrideProxy.Port != 0)
            {
                address = $"{selectedNamedOverrideProxy.Address.TrimEnd('/')}:{selectedNamedOverrideProxy.Port}";
            }

            // With no bypass list the proxy bypasses nothing; when a list is given, Any() is true,
            // so local addresses are bypassed too.
            var proxy = selectedNamedOverrideProxy.BypassList == null
                             || !selectedNamedOverrideProxy.BypassList.Any()
                ? new WebProxy(address)
                : new WebProxy(address, selectedNamedOverrideProxy.BypassList.Any(), selectedNamedOverrideProxy.BypassList);

            if (proxy != null)
            {
                proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                _loggingProxy.Debug($"GetNamedProxy: Using DefaultNetworkCredentials {CredentialCache.DefaultNetworkCredentials.UserName}");
            }
            
            return proxy;
        }

        private IWebProxy GetSystemProxy(string url)
        {
            // A blank URL fails here; a non-blank but relative or malformed one makes the Uri
            // constructor throw UriFormatException.
            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentNullException("url");
            }

            _loggingProxy.Info($"GetSystemProxy: configuring proxy for {url}");

            var uri = new Uri(url);
            var systemProxy = WebRequest.GetSystemWebProxy();
            // GetProxy returns the destination URI itself when the system proxy settings apply no
            // proxy, which the check below relies on.
            var proxy = new WebProxy(systemProxy.GetProxy(uri));

            if (proxy != null)
            {
                proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                _loggingProxy.Debug($"GetSystemProxy: Using DefaultNetworkCredentials {CredentialCache.DefaultNetworkCredentials.UserName}");
            }

            if (proxy.Address.Equals(uri))
            {
                // the system didn't resolve a proxy (so just pass back null)
                return null;
            }

            return proxy;
        }

        [Obsolete("This method has been deprecated. Please use the systemProxy or named Proxy")]
        private IWebProxy GetLegacyProxy()
        {
            // Builds a WebProxy from the default proxy settings; an empty Address means none is
            // set, and null is returned for it below.
            var proxy = WebProxy.GetDefaultProxy();
            
            _loggingProxy.Info($"GetLegacyProxy: WebProxy {proxy.Address?.ToString() ?? "null"}");
            
            if (proxy != null)
            {
                proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                _loggingProxy.Debug($"GetLegacyProxy: Using DefaultNetworkCredentials {CredentialCache.DefaultNetworkCredentials.UserName}");
            }

            return proxy?.Address == null ? null : proxy;
        }
    }
}
