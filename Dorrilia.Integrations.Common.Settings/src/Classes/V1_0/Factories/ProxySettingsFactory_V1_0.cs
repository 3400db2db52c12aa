/*
 * Rebuilds proxy resolver settings as a concrete ProxyResolverSettings for the stored version-1.0
 * form.
 */
using Dorrilia.Extensions.ProxyResolver.Interfaces;
using Dorrilia.Extensions.ProxyResolver.Settings;

namespace Dorrilia.Integrations.Common.Settings.Classes.V1_0.Factories
{
	public class ProxySettingsFactory_V1_0
	{
		/// <summary>
		/// A null input gives null. OverrideProxies is assigned as is, not rebuilt element by
		/// element.
		/// </summary>
		internal static ProxyResolverSettings Create(IProxyResolverSettings proxyResolverSettings)
		{
			if (proxyResolverSettings == null)
			{
				return null;
			}

			return new ProxyResolverSettings
			{
				SelectedOverrideProxyName = proxyResolverSettings.SelectedOverrideProxyName,
				SelectedProxy = proxyResolverSettings.SelectedProxy,
				OverrideProxies = proxyResolverSettings.OverrideProxies
			};
		}
	}
}
