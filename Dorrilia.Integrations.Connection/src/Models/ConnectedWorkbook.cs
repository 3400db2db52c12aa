using System;
using System.Collections.Generic;
using System.Drawing;

using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Connection.Interfaces;

namespace Dorrilia.Integrations.Connection.Models
{
    /// <summary>
    /// Runtime workbook model; Version records the saved format version the workbook was read from.
    /// </summary>
    class ConnectedWorkbook : IConnectedWorkbook
    {
        public string Name { get; set; }
        public Version Version { get; set; }
        public IWorkbookSettings WorkbookSettings { get; set; }

        public IEnumerable<IConnectedWorksheet> ConnectedSheets { get; set; }

        public IEnumerable<IMultiSheetGrouping> GroupedConnections { get; set; }
    }

    /// <summary>
    /// Encapsulates a number of properties related to the connection sheet metadata.
    /// </summary>
    public class SheetMetadata : ISheetMetadata, IConnectionMetadata
    {
        /// <summary>
        /// Gets the ID of the connection sheet.
        /// </summary>
        public long SheetId { get; }

        /// <summary>
        /// Gets or sets the connection sheet prefix.
        /// </summary>
        public string SheetTabPrefix { get; set; }

        /// <summary>
        /// Unlike the other members, SheetName has no summary; it backs the Name member of
        /// IConnectionMetadata.
        /// </summary>
        public string SheetName { get; set; }

        /// <summary>
        /// Gets or sets the connection sheet color.
        /// </summary>
        public Color SheetTabColor { get; set; }

        /// <summary>
        /// Constructs a <see cref="SheetMetadata"/> instance with all it's properties initialized.
        /// </summary>
        /// <param name="sheetId">Sheet id property - required.</param>
        /// <param name="sheetTabPrefix">Sheet tab prefix property</param>
        /// <param name="sheetTabColor">Sheet color property</param>
        /// <param name="sheetName">Sheet name</param>
        public SheetMetadata(long sheetId, string sheetTabPrefix, Color sheetTabColor, string sheetName)
        {
            // SheetId is get-only, so the id given here can never change after construction.
            SheetId = sheetId;
            SheetTabPrefix = sheetTabPrefix;
            SheetTabColor = sheetTabColor;
            SheetName = sheetName;
        }
        /// <summary>
        /// Color and Name only forward to SheetTabColor and SheetName, so both interfaces always
        /// see the same values.
        /// </summary>
        public Version MetadataVersion { get; set; }
        public Color Color => SheetTabColor;
        public string Name => SheetName;
    }

    /// <summary>
    /// Same five flags as the saved WorkbookSettings snapshots, which keeps a copy between them one
    /// to one.
    /// </summary>
    public class WorkbookSettings : IWorkbookSettings
    {
        public bool PreserveExcelFormulas { get; set; }
        public bool PreserveExcelFormatting { get; set; }
        public bool ApplyDorriliaStyling { get; set; }
        public bool DisplayConnectionDetails { get; set; }
        public bool InsertNewMembersOnRefresh { get; set; }
        public bool UseDefaultModuleFilterSwitches { get; set; }
        public bool GroupByCode { get; set; }
        public bool GroupByListName { get; set; }
        public bool GroupByModuleName { get; set; }
        public bool GroupByDimensionName { get; set; }
        public bool SuppressZeroes { get; set; }
        public bool IgnoreDimensionOrder { get; set; }
        public bool AscendingOrder { get; set; }
        public bool EnableColorCoding { get; set; }
        public bool IdAndNameSelected { get; set; }
        public bool TreatBlankSortCellsAsZero { get; set; }
        public bool PushChangesToDorrilia { get; set; }
        public bool ClearCellBackground { get; set; }
        public bool ValidateDisabledCells { get; set; }
        public bool UseKeyColumnDataFormat { get; set; }
        public bool AggregateDuplicates { get; set; }
    }
}
