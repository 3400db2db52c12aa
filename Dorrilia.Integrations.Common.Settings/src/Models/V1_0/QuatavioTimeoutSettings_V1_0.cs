using System;
using System.Xml.Serialization;

namespace Dorrilia.Integrations.Common.Settings.Models.V1_0
{
    /// <summary>
    /// Both values are minutes, stored as attributes so they sit on the QuatavioTimeoutSettings element.
    /// </summary>
    [System.ObsoleteAttribute("Do not use apart from in serializer")]
    [System.Serializable]
    public class QuatavioTimeoutSettings_V1_0
    {
        [XmlAttribute("QuatavioTimeoutMinutes")]
        public double QuatavioTimeoutMinutes { get; set; }

        /// <summary>
        /// Kept as a double, so fractions of a minute survive a save and reload.
        /// </summary>
        [XmlAttribute("RefreshWindowMinutes")]
        public double RefreshWindowMinutes { get; set; }		
    }
}
