/*
 * Version 1.0 feature entry with attributes Name and Enabled; a missing Enabled leaves IsEnabled
 * false.
 */
using System;
using System.Xml.Serialization;

namespace Dorrilia.Integrations.Common.Settings.Models.V1_0
{
    [Serializable]
    [System.Obsolete("Do not use apart from in serializer")]
    public class FeatureSettings_V1_0
    {
        [XmlAttribute(nameof(Name))] public string Name { get; set; }

        [XmlAttribute("Enabled")] public bool IsEnabled { get; set; }
    }
}
