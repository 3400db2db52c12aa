/*
 * The XML shape of one 1.1 environment entry: an EnvironmentSettings element with every value
 * stored as an attribute named after its property. Unlike the current EnvironmentSettings model it
 * has no AuthClientSecret, so a secret is never written to or read from this shape.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Dorrilia.Integrations.Common.Settings.Models.V1_1
{
    [DebuggerDisplay(@"{Name}")]
    [XmlType(TypeName = @"EnvironmentSettings")]
    [System.ObsoleteAttribute("Do not use apart from in serializer")]
    [System.Serializable]
    public class EnvironmentSettings_V1_1
    {
        [XmlAttribute(@"Am365IngressPath")]
        public string Am365IngressPath { get; set; }

        [XmlAttribute(@"AuthBaseUrl")]
        public string AuthBaseUrl { get; set; }

        [XmlAttribute(@"BaseUrl")]
        public string BaseUrl { get; set; }

        [XmlAttribute(@"QuatavioIngressPath")]
        public string QuatavioIngressPath { get; set; }
        
        [XmlAttribute(@"FeaturesUrl")]
        public string FeaturesUrl { get; set; }

        [XmlAttribute(@"LaunchDarklyMobileKey")]
        public string LaunchDarklyMobileKey { get; set; }
        [XmlAttribute(@"LaunchDarklyRelayProxyUrl")]
        public string LaunchDarklyRelayProxyUrl { get; set; }

        [XmlAttribute(@"Name")]
        public string Name { get; set; }

        [XmlAttribute(@"UniversalLoginBaseUrl")]
        public string UniversalLoginBaseUrl { get; set; }

        /// <summary>
        /// These two properties default to empty strings, so attributes missing from a file read as
        /// empty rather than null.
        /// </summary>
        [XmlAttribute(@"AuthClientId")]
        public string AuthClientId { get; set; } = string.Empty;

        [XmlAttribute(@"AuthClientName")]
        public string AuthClientName { get; set; } = string.Empty;
    }
}
