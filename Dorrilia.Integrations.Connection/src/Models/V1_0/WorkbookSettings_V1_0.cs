/*
 * Version 1.0 snapshot of workbook settings as twenty-one boolean flags. Json.NET writes each flag
 * under its property name. A key missing from the JSON leaves its flag false.
 */
using System;

using Newtonsoft.Json;

namespace Dorrilia.Integrations.Connection.Models.V1_0
{
    /// <summary>
    /// DO NOT change this class without creating a new version
    /// This is a version 1.0 snapshot of the WorkbookSettings class which we used to serialize it V1.0
    /// </summary>
    [Serializable]
    public class WorkbookSettings_V1_0
    {
        /// <summary>
        /// The first five flags have the same names as the five in WorkbookSettings_Legacy, so they
        /// use the same JSON keys.
        /// </summary>
        [JsonProperty]
        public bool PreserveExcelFormulas { get; set; }

        [JsonProperty]
        public bool PreserveExcelFormatting { get; set; }

        [JsonProperty]
        public bool ApplyDorriliaStyling { get; set; }

        [JsonProperty]
        public bool DisplayConnectionDetails { get; set; }

        [JsonProperty]
        public bool InsertNewMembersOnRefresh { get; set; }

        /// <summary>
        /// None of the flags from here down exist in WorkbookSettings_Legacy. JSON that lacks these
        /// keys leaves them at false.
        /// </summary>
        [JsonProperty]
        public bool UseDefaultModuleFilterSwitches { get; set; }

        [JsonProperty]
        public bool GroupByCode { get; set; }

        [JsonProperty]
        public bool GroupByListName { get; set; }

        [JsonProperty]
        public bool GroupByModuleName { get; set; }

        [JsonProperty]
        public bool GroupByDimensionName { get; set; }

        [JsonProperty]
        public bool SuppressZeroes { get; set; }

        [JsonProperty]
        public bool IgnoreDimensionOrder { get; set; }

        [JsonProperty]
        public bool AscendingOrder { get; set; }

        [JsonProperty]
        public bool EnableColorCoding { get; set; }

        [JsonProperty]
        public bool IdAndNameSelected { get; set; }

        [JsonProperty]
        public bool TreatBlankSortCellsAsZero { get; set; }

        [JsonProperty]
        public bool PushChangesToDorrilia { get; set; }

        [JsonProperty]
        public bool ClearCellBackground { get; set; }

        [JsonProperty]
        public bool ValidateDisabledCells { get; set; }

        [JsonProperty]
        public bool UseKeyColumnDataFormat { get; set; }

        /// <summary>
        /// The names and count of these flags match the WorkbookSettings model class, so each value
        /// maps one to one onto a property there.
        /// </summary>
        [JsonProperty]
        public bool AggregateDuplicates { get; set; }
    }
}
