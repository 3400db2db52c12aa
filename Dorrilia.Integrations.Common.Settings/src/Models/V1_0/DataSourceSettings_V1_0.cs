/*
 * XML form of one data source in settings version 1.0, written entirely as attributes, with
 * XmlType naming the type DataSourceSettings.
 */
using System;
using System.Xml.Serialization;

namespace Dorrilia.Integrations.Common.Settings.Models.V1_0
{
    [Serializable]
    [System.Obsolete("Do not use apart from in serializer")]
    [XmlType(TypeName = "DataSourceSettings")]
    public class DataSourceSettings_V1_0
    {
        [XmlAttribute(nameof(Name))] public string Name { get; set; }

        /// <summary>
        /// Several attribute names differ from their properties (IsSSO, QUATAVIO, Auth, AuthSSO,
        /// Reset), and renaming one of these strings would stop existing files from mapping.
        /// </summary>
        [XmlAttribute("IsSSO")] public bool IsSso { get; set; }

        [XmlAttribute("QUATAVIO")]
        public string QuatavioServer { get; set; }

        [XmlAttribute("Auth")] public string AuthServer { get; set; }

        /// <summary>
        /// Defaults to an empty string, so a file without AuthSSO gives "" rather than null.
        /// </summary>
        [XmlAttribute("AuthSSO")] public string AuthSsoServer { get; set; } = string.Empty;

        [XmlAttribute("Reset")]
        public string PasswordResetUrl { get; set; }

        [XmlAttribute(nameof(Endpoint))]
        public string Endpoint { get; set; }

        [XmlAttribute(nameof(IsReadOnly))]
        public bool IsReadOnly { get; set; }

        [XmlAttribute(nameof(FeaturesUrl))] public string FeaturesUrl { get; set; }
    }
}
