/*
 * The XML shape of one 1.1 data-source entry, written as a DataSourceSettings element whose values
 * are all attributes. Several attribute names differ from the property names, such as AuthSSO,
 * QUATAVIO and Reset. Renaming a property keeps existing files readable, but changing an attribute
 * name does not.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;
using System.Xml.Serialization;

namespace Dorrilia.Integrations.Common.Settings.Models.V1_1
{
    [XmlType(TypeName = @"DataSourceSettings")]
    [System.ObsoleteAttribute("Do not use apart from in serializer")]
    [System.Serializable]
    public class DataSourceSettings_V1_1
    {
        /// <summary>
        /// Defaults to an empty string, so a file lacking the AuthSSO attribute reads as empty
        /// rather than null; the other string attributes read as null when missing.
        /// </summary>
        [XmlAttribute(@"AuthSSO")]
        public string AuthSsoServer { get; set; } = string.Empty;

        [XmlAttribute(@"Name")]
        public string Name { get; set; }

        [XmlAttribute(@"IsSSO")]
        public bool IsSso { get; set; }

        [XmlAttribute(@"QUATAVIO")]
        public string QuatavioServer { get; set; }

        [XmlAttribute(@"Auth")]
        public string AuthServer { get; set; }

        [XmlAttribute(@"Reset")]
        public string PasswordResetUrl { get; set; }

        [XmlAttribute(@"Endpoint")]
        public string Endpoint { get; set; }
        
        [XmlAttribute(@"IsReadOnly")]
        public bool IsReadOnly { get; set; }

        [XmlAttribute(@"FeaturesUrl")]
        public string FeaturesUrl { get; set; }

        [XmlAttribute(@"LaunchDarklyMobileKey")]
        public string LaunchDarklyMobileKey { get; set; }
        
        [XmlAttribute(@"LaunchDarklyRelayProxyUrl")]
        public string LaunchDarklyRelayProxyUrl { get; set; }
    }
}
