using System;
using System.Xml.Serialization;

namespace Dorrilia.Integrations.Common.Settings.Models.V1_0
{
    /// <summary>
    /// Saved workbook options in the versioned format; each attribute is named after its property,
    /// so renaming a property renames the stored attribute and older files stop matching.
    /// </summary>
    [Serializable]
    [System.Obsolete("Do not use apart from in serializer")]
    public class WorkbookSettings_V1_0
    {
        [XmlAttribute(nameof(PreserveExcelFormulas))]
        public bool PreserveExcelFormulas { get; set; }

        [XmlAttribute(nameof(PreserveExcelFormatting))]
        public bool PreserveExcelFormatting { get; set; }

        [XmlAttribute(nameof(ApplyDorriliaStyling))]
        public bool ApplyDorriliaStyling { get; set; }

        [XmlAttribute(nameof(DisplayConnectionDetails))]
        public bool DisplayConnectionDetails { get; set; }

        [XmlAttribute(nameof(InsertNewMembersOnRefresh))]
        public bool InsertNewMembersOnRefresh { get; set; }
    }
}
