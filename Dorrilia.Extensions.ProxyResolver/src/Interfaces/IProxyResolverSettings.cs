/*
 * Settings read by WebProxyResolver: the proxy mode and, for Override mode, the chosen name plus
 * the named entries it is matched against.
 */
using Dorrilia.Extensions.ProxyResolver.Enum;
using Dorrilia.Extensions.ProxyResolver.Settings;
using System.Collections.Generic;

namespace Dorrilia.Extensions.ProxyResolver.Interfaces
{
    public interface IProxyResolverSettings
    {
        SelectedProxy SelectedProxy { get; set; }
        
        string SelectedOverrideProxyName { get; set; }

        List<ProxySetting> OverrideProxies { get; set; }
    }
}
