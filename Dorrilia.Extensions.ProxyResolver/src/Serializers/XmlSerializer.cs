/*
 * Converts ProxyResolverSettings to and from indented XML that has no declaration and no namespace
 * attributes, using one static framework serializer shared by every instance. The class shares its
 * name with the framework serializer, so that type is fully qualified.
 */
using Dorrilia.Extensions.ProxyResolver.Interfaces;
using Dorrilia.Extensions.ProxyResolver.Settings;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Dorrilia.Extensions.ProxyResolver.Serializers
{
    public class XmlSerializer : IProxyResolverSettingsSerializer
    {
        /// <summary>
        /// Constructing a framework XmlSerializer is costly, so it is built once; its root type
        /// fixes the ProxySupport element name.
        /// </summary>
        private static readonly System.Xml.Serialization.XmlSerializer CachedSerializer =
            new System.Xml.Serialization.XmlSerializer(
                typeof(ProxyResolverSettings), new[] { typeof(ProxySetting) });

        private System.Xml.Serialization.XmlSerializer Serializer
        {
            get
            {
                // A single serializer is built once and reused, with ProxySetting passed as an extra
                // known type.
                return CachedSerializer;
            }
        }

        public string SerializeToXml(IProxyResolverSettings proxySettings)
        {
            var settingsAsXmlString = string.Empty;

            // An empty namespace list stops the serializer from adding xmlns:xsi and xmlns:xsd
            // attributes to the root.
            var emptyNs = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });

            var settings = new XmlWriterSettings
            {
                Indent = true, // as output would be needed to read by humans anyway
                OmitXmlDeclaration = true
            };

            using (var stringWriter = new StringWriter())
            {
                using (var xmlWriter = XmlWriter.Create(stringWriter, settings))
                {
                    // The runtime object must be a ProxyResolverSettings, since the serializer is
                    // built for that type; another implementation of the interface throws
                    // InvalidOperationException.
                    Serializer.Serialize(xmlWriter, proxySettings, emptyNs);
                    settingsAsXmlString = stringWriter.ToString();
                }
            }

            return settingsAsXmlString;
        }

        public IProxyResolverSettings DeserializeFromXml(string xml)
        {
            using (var stringWriter = new StringReader(xml))
            {
                // Input must have a ProxySupport root; malformed XML surfaces as
                // InvalidOperationException from Deserialize.
                return (ProxyResolverSettings)Serializer.Deserialize(stringWriter);
            }
        }
    }
}
