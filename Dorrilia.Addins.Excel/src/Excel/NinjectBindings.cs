/*
 * Registers the Ninject bindings that build the add-in's service client stack. A routing client
 * holds the API URL and a factory delegate that creates a per-URL client with its own cookie
 * container, a persistent session header and a five-minute timeout. An authenticating client wraps
 * that router together with an HttpClient aimed at the token-refresh endpoint. The router and the
 * authenticating client are singletons. Resolving IQuatavioServiceClient returns the
 * authenticating singleton.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Quatavio.Service.Client;
using Quatavio.Service.Client.Client;
using Dorrilia.Addins.Excel.Import.Utils;
using Dorrilia.Addins.Excel.Properties;
using Ninject;
using Ninject.Modules;

namespace Dorrilia.Addins.Excel
{
    public class NinjectBindings : NinjectModule
    {
        public override void Load()
        {
            // Created once per Load and captured by the delegate, so every client the router
            // builds shares this RequestFactory.
            var requestFactory = new RequestFactory(AddinSettings.Default.EXTENSIONS_API_PATH);
            Func<string, IQuatavioServiceClient> createQuatavioClient = url =>
            {
                // Each call gets a fresh CookieContainer, so clients built for different URLs
                // never share cookies.
                var cookies = new CookieContainer();
                var handler = new HttpClientHandler() { UseCookies = true, CookieContainer = cookies };
                return new QuatavioServiceClient(
                    new RequestClient(handler, url)
                    {
                        PersistantHeaderKeys = new List<string>()
                        {
                            Constants.SESSION_HEADER_NAME
                        },
                        Timeout = TimeSpan.FromMinutes(5)
                    },
                    requestFactory);
            };

            // One router for the whole add-in; it builds clients through createQuatavioClient.
            Bind<RoutingQuatavioServiceClient>()
                .ToMethod(context => new RoutingQuatavioServiceClient(AddinSettings.Default.APIURL, createQuatavioClient))
                .InSingletonScope();

            Bind<AuthenticatingQuatavioServiceClient>()
                .ToMethod(context =>
                {
                    var quatavioRouter = context.Kernel.Get<RoutingQuatavioServiceClient>();
                    // The base address joins the server with the refresh path, and that same path
                    // is passed again as a separate argument.
                    var client = new HttpClient
                    {
                        BaseAddress = new Uri(AddinSettings.Default.AUTHENTICATION_API_SERVER + AddinSettings.Default.AUTHENTICATION_TOKEN_REFRESH_API_PATH)
                    };
                    return new AuthenticatingQuatavioServiceClient(quatavioRouter, client, AddinSettings.Default.AUTHENTICATION_API_PATH, AddinSettings.Default.AUTHENTICATION_TOKEN_REFRESH_API_PATH);
                }).InSingletonScope();

            // This binding has no scope of its own, but each resolution returns the one
            // authenticating singleton.
            Bind<IQuatavioServiceClient>().ToMethod(x => x.Kernel.Get<AuthenticatingQuatavioServiceClient>());
        }
    }
}
