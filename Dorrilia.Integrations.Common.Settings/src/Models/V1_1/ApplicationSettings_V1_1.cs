/*
 * The XML shape of version 1.1 settings files, used only by serializers. It keeps the 1.0 root
 * element name and the 1.0 workbook, feature and timeout types. It swaps in 1.1 data-source
 * entries and adds universal-login fields and a list of environments.
 */
using Dorrilia.Extensions.ProxyResolver.Settings;
using Dorrilia.Integrations.Common.Settings.Models.V1_0;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Dorrilia.Integrations.Common.Settings.Models.V1_1
{
    [XmlRoot(DataType=@"ApplicationSettings_V1_1", ElementName = @"ApplicationSettings")]
    [System.ObsoleteAttribute("Do not use apart from in serializer")]
    [System.Serializable]
    public class ApplicationSettings_V1_1
    {
        public ApplicationSettings_V1_1()
        {
            SettingsVersion = new System.Version(1, 1, 0, 0);
        }

        [XmlElement(ElementName = @"WorkbookSettings")]
        public WorkbookSettings_V1_0 WorkbookSettings { get; set; } = new WorkbookSettings_V1_0();
        
        [XmlArray(ElementName = @"DataSources")]
        [XmlArrayItem(ElementName = @"DataSourceSettings", Type = typeof(DataSourceSettings_V1_1))]
        public virtual List<DataSourceSettings_V1_1> DataSources { get; set; } = new List<DataSourceSettings_V1_1>();

        [XmlElement(@"SettingsVersion")]
        public System.Version SettingsVersion { get; set; }

        /// <summary>
        /// When the element is absent from a file, this stays false.
        /// </summary>
        [XmlElement(@"UseUniversalLogin")]
        public bool UseUniversalLogin { get; set; }

        /// <summary>
        /// Each entry is written as an EnvironmentSettings element. The list starts empty, so a
        /// file without Environments deserializes to an empty list, not null.
        /// </summary>
        [XmlArray(ElementName = @"Environments")]
        [XmlArrayItem(ElementName = @"EnvironmentSettings", Type = typeof(EnvironmentSettings_V1_1))]
        public virtual List<EnvironmentSettings_V1_1> Environments { get; set; } = new List<EnvironmentSettings_V1_1>();

        /// <summary>
        /// Refers to an environment by its name rather than by a reference into Environments, so
        /// the name must match an entry's Name to identify it.
        /// </summary>
        [XmlElement(@"SelectedUniversalLoginEnvironment")]
        public string SelectedUniversalLoginEnvironment { get; set; }

        [XmlArray(ElementName = @"Features")]
        [XmlArrayItem(ElementName = @"Feature", Type = typeof(FeatureSettings_V1_0))]
        public List<FeatureSettings_V1_0> Features { get; set; } = new List<FeatureSettings_V1_0>();

        [XmlElement(@"QuatavioTimeoutSettings")]
        public QuatavioTimeoutSettings_V1_0 QuatavioTimeoutSettings { get; set; } 

        [XmlElement(@"SelectedDataSourceName")]
        public string SelectedDataSourceName { get; set; }
        
        [XmlElement(@"ProxySettings")]
        public ProxyResolverSettings ProxySettings { get; set; }
        
        [XmlElement(@"WhatsNewNotification")]
        public bool HasWhatsNewNotification { get; set; }
    }
}
