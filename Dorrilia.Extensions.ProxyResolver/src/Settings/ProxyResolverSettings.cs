/*
 * The concrete settings that the XML serializer reads and writes under a ProxySupport root; it
 * starts in Legacy mode, so XML without SelectedProxy yields Legacy.
 */
namespace Dorrilia.Extensions.ProxyResolver.Settings
{
    using Dorrilia.Extensions.ProxyResolver.Enum;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("ProxySupport")]
    [ExcludeFromCodeCoverage]
    public class ProxyResolverSettings : Interfaces.IProxyResolverSettings
    {
        public ProxyResolverSettings()
        {
            SelectedProxy = SelectedProxy.Legacy;
        }

        public SelectedProxy SelectedProxy { get; set; }
        
        public string SelectedOverrideProxyName { get; set; }

        /// <summary>
        /// Null on construction; it is filled only by assignment or deserialization.
        /// </summary>
        public List<ProxySetting> OverrideProxies { get; set; }
    }
}
