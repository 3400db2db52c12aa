/*
 * Converts the workbook flags between the runtime IWorkbookSettings and the stored
 * WorkbookSettings_V1_0; ConnectedWorkbookFactory_V1_0 calls one method when loading and the other
 * when saving. Each method builds a new object and assigns every property straight from the input,
 * with no defaults, validation or renaming. Neither method checks its argument for null, so a null
 * input throws on the first property read.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Connection.Interfaces.V1_0;
using Dorrilia.Integrations.Connection.Models.V1_0;

namespace Dorrilia.Integrations.Connection.Classes.V1_0
{
    /// <summary>
    /// Field-by-field copies of the workbook flags. A new setting must be added to both
    /// methods, or it will silently reset when the workbook is saved and reloaded.
    /// </summary>
    internal class WorkbookSettingsFactory_V1_0 :
        IWorkbookSettingsFactory_V1_0
    {
        /// <summary>
        /// The runtime-to-storage direction. The assignments are in the same order as in the other
        /// Create, which makes it easy to compare the two and spot a flag copied in only one
        /// direction. A flag not listed here keeps its default in the stored object whatever the
        /// runtime value was.
        /// </summary>
        public WorkbookSettings_V1_0 Create(
            IWorkbookSettings workbookSettings)
        {
            return new WorkbookSettings_V1_0()
            {
                PreserveExcelFormulas =
                    workbookSettings.PreserveExcelFormulas,
                PreserveExcelFormatting =
                    workbookSettings.PreserveExcelFormatting,
                ApplyDorriliaStyling =
                    workbookSettings.ApplyDorriliaStyling,
                DisplayConnectionDetails =
                    workbookSettings.DisplayConnectionDetails,
                InsertNewMembersOnRefresh =
                    workbookSettings.InsertNewMembersOnRefresh,
                UseDefaultModuleFilterSwitches = workbookSettings.UseDefaultModuleFilterSwitches,
                GroupByCode = workbookSettings.GroupByCode,
                GroupByListName = workbookSettings.GroupByListName,
                GroupByModuleName = workbookSettings.GroupByModuleName,
                GroupByDimensionName = workbookSettings.GroupByDimensionName,
                SuppressZeroes = workbookSettings.SuppressZeroes,
                IgnoreDimensionOrder = workbookSettings.IgnoreDimensionOrder,
                AscendingOrder = workbookSettings.AscendingOrder,
                EnableColorCoding = workbookSettings.EnableColorCoding,
                IdAndNameSelected = workbookSettings.IdAndNameSelected,
                TreatBlankSortCellsAsZero = workbookSettings.TreatBlankSortCellsAsZero,
                PushChangesToDorrilia = workbookSettings.PushChangesToDorrilia,
                ClearCellBackground = workbookSettings.ClearCellBackground,
                ValidateDisabledCells = workbookSettings.ValidateDisabledCells,
                UseKeyColumnDataFormat = workbookSettings.UseKeyColumnDataFormat,
                AggregateDuplicates = workbookSettings.AggregateDuplicates
            };
        }

        /// <summary>
        /// The storage-to-runtime direction, returning a concrete Models.WorkbookSettings through
        /// the interface. When a workbook is loaded, ConnectedWorkbookFactory_V1_0 passes the
        /// stored settings here without a null check, so a stored workbook with no settings fails
        /// at this point. A flag not listed here keeps its default on the runtime object after a
        /// load.
        /// </summary>
        public IWorkbookSettings Create(
            WorkbookSettings_V1_0 workbookSettings)
        {
            return new Models.WorkbookSettings()
            {
                PreserveExcelFormulas =
                    workbookSettings.PreserveExcelFormulas,
                PreserveExcelFormatting =
                    workbookSettings.PreserveExcelFormatting,
                ApplyDorriliaStyling =
                    workbookSettings.ApplyDorriliaStyling,
                DisplayConnectionDetails =
                    workbookSettings.DisplayConnectionDetails,
                InsertNewMembersOnRefresh =
                    workbookSettings.InsertNewMembersOnRefresh,
                UseDefaultModuleFilterSwitches = workbookSettings.UseDefaultModuleFilterSwitches,
                GroupByCode = workbookSettings.GroupByCode,
                GroupByListName = workbookSettings.GroupByListName,
                GroupByModuleName = workbookSettings.GroupByModuleName,
                GroupByDimensionName = workbookSettings.GroupByDimensionName,
                SuppressZeroes = workbookSettings.SuppressZeroes,
                IgnoreDimensionOrder = workbookSettings.IgnoreDimensionOrder,
                AscendingOrder = workbookSettings.AscendingOrder,
                EnableColorCoding = workbookSettings.EnableColorCoding,
                IdAndNameSelected = workbookSettings.IdAndNameSelected,
                TreatBlankSortCellsAsZero = workbookSettings.TreatBlankSortCellsAsZero,
                PushChangesToDorrilia = workbookSettings.PushChangesToDorrilia,
                ClearCellBackground = workbookSettings.ClearCellBackground,
                ValidateDisabledCells = workbookSettings.ValidateDisabledCells,
                UseKeyColumnDataFormat = workbookSettings.UseKeyColumnDataFormat,
                AggregateDuplicates = workbookSettings.AggregateDuplicates
            };
        }
    }
}
