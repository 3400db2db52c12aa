/*
 * Registers the resolver and serializer with Ninject as singletons, while settings bind
 * transiently, so each request for settings builds a new ProxyResolverSettings, which starts in
 * Legacy mode.
 */
using Dorrilia.Extensions.ProxyResolver.Interfaces;
using Dorrilia.Extensions.ProxyResolver.Resolvers;
using Dorrilia.Extensions.ProxyResolver.Serializers;
using Dorrilia.Extensions.ProxyResolver.Settings;
using Ninject.Modules;

namespace Dorrilia.Extensions.ProxyResolver
{
    public class ProxyResolverModule : NinjectModule
    {
        public override void Load()
        {
            // As a singleton, the resolver keeps the settings instance it received when first
            // created unless its Settings property is reassigned.
            Bind<IProxyResolver>().To<WebProxyResolver>().InSingletonScope();
            Bind<IProxyResolverSettings>().To<ProxyResolverSettings>();
            Bind<IProxyResolverSettingsSerializer>().To<XmlSerializer>().InSingletonScope();
        }
    }
}
