/*
 * Version 1.0 XML form of the workbook options: twenty-one booleans, each written as an attribute
 * named after its property through nameof. Because nameof ties the attribute to the property name,
 * renaming a property changes the XML name. Files saved under the old name would then leave that
 * option at its default of false. XmlSerializer writes each value as true or false.
 */
using System;
using System.Xml.Serialization;

namespace Dorrilia.Integrations.Common.Settings.Models.V1_0
{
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

        [XmlAttribute(nameof(UseDefaultModuleFilterSwitches))]
        public bool UseDefaultModuleFilterSwitches { get; set; }

        [XmlAttribute(nameof(GroupByCode))]
        public bool GroupByCode { get; set; }

        [XmlAttribute(nameof(GroupByListName))]
        public bool GroupByListName { get; set; }

        [XmlAttribute(nameof(GroupByModuleName))]
        public bool GroupByModuleName { get; set; }

        [XmlAttribute(nameof(GroupByDimensionName))]
        public bool GroupByDimensionName { get; set; }

        [XmlAttribute(nameof(SuppressZeroes))]
        public bool SuppressZeroes { get; set; }

        [XmlAttribute(nameof(IgnoreDimensionOrder))]
        public bool IgnoreDimensionOrder { get; set; }

        [XmlAttribute(nameof(AscendingOrder))]
        public bool AscendingOrder { get; set; }

        [XmlAttribute(nameof(EnableColorCoding))]
        public bool EnableColorCoding { get; set; }

        [XmlAttribute(nameof(IdAndNameSelected))]
        public bool IdAndNameSelected { get; set; }

        [XmlAttribute(nameof(TreatBlankSortCellsAsZero))]
        public bool TreatBlankSortCellsAsZero { get; set; }

        [XmlAttribute(nameof(PushChangesToDorrilia))]
        public bool PushChangesToDorrilia { get; set; }

        [XmlAttribute(nameof(ClearCellBackground))]
        public bool ClearCellBackground { get; set; }

        [XmlAttribute(nameof(ValidateDisabledCells))]
        public bool ValidateDisabledCells { get; set; }

        [XmlAttribute(nameof(UseKeyColumnDataFormat))]
        public bool UseKeyColumnDataFormat { get; set; }

        /// <summary>
        /// The set and order of options match WorkbookSettings_Legacy, so a new option added to
        /// only one of the two formats has nowhere to go in the other.
        /// </summary>
        [XmlAttribute(nameof(AggregateDuplicates))]
        public bool AggregateDuplicates { get; set; }
    }
}
