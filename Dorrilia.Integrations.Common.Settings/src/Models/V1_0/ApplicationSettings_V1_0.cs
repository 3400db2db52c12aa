/*
 * The XML shape of version 1.0 settings files, used only for serialization. It shares the root
 * element name ApplicationSettings with the 1.1 shape. WorkbookSettings and both lists are
 * initialized, so a file that lacks those elements still deserializes to empty objects and lists
 * rather than null.
 */
using System;
using Dorrilia.Extensions.ProxyResolver.Settings;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Dorrilia.Integrations.Common.Settings.Models.V1_0
{
    [XmlRoot(DataType=@"ApplicationSettings_V1_0", ElementName = @"ApplicationSettings")]
    [System.ObsoleteAttribute("Do not use apart from in serializer")]
    [System.Serializable]
    public class ApplicationSettings_V1_0
    {
        public ApplicationSettings_V1_0()
        {
            SettingsVersion = new System.Version(1, 0, 0, 0);
        }

        [XmlElement(ElementName = @"WorkbookSettings")]
        public WorkbookSettings_V1_0 WorkbookSettings { get; set; } = new WorkbookSettings_V1_0();
        
        [XmlArray(ElementName = @"DataSources")]
        [XmlArrayItem(ElementName = @"DataSourceSettings", Type = typeof(DataSourceSettings_V1_0))]
        public virtual List<DataSourceSettings_V1_0> DataSources { get; set; } = new List<DataSourceSettings_V1_0>();

        [XmlElement(@"SettingsVersion")]
        public System.Version SettingsVersion { get; set; }

        [XmlArray(ElementName = @"Features")]
        [XmlArrayItem(ElementName = @"Feature", Type = typeof(FeatureSettings_V1_0))]
        public List<FeatureSettings_V1_0> Features { get; set; } = new List<FeatureSettings_V1_0>();

        [XmlElement(@"QuatavioTimeoutSettings")]
        public QuatavioTimeoutSettings_V1_0 QuatavioTimeoutSettings { get; set; } 

        [XmlElement(@"SelectedDataSourceName")]
        public string SelectedDataSourceName { get; set; }
        
        [XmlElement(@"ProxySettings")]
        public ProxyResolverSettings ProxySettings { get; set; }
        
        /// <summary>
        /// Written under the element name WhatsNewNotification, not the property name, so renaming
        /// the property does not change the file.
        /// </summary>
        [XmlElement(@"WhatsNewNotification")]
        public bool HasWhatsNewNotification { get; set; }
    }
}
