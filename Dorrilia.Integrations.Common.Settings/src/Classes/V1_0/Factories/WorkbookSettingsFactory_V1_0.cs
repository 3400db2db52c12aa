/*
 * Both static overloads copy the same twenty-one workbook properties, one in each direction. A
 * property added to the workbook model must be added to both lists, or it is lost on a round trip
 * between runtime and stored form.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Settings.Models;
using Dorrilia.Integrations.Common.Settings.Models.V1_0;

namespace Dorrilia.Integrations.Common.Settings.Classes.V1_0.Factories
{
	/// <summary>
	/// Copies the workbook options between runtime and stored form.
	/// </summary>
	internal static class WorkbookSettingsFactory_V1_0
	{
		/// <summary>
		/// There is no null check here, unlike the sibling version-1.0 factories, so the caller
		/// must pass an instance. ApplicationSettingsFactory_V1_0 passes the runtime settings'
		/// WorkbookSettings straight in.
		/// </summary>
		internal static WorkbookSettings_V1_0 Create(IWorkbookSettings workbookSettings)
		{
			// The defaults built in ApplicationSettingsFactory_V1_0 set only five of these
			// properties. The other sixteen are still copied here, with whatever values the model
			// gave them.
			return new WorkbookSettings_V1_0()
			{
				PreserveExcelFormulas = workbookSettings.PreserveExcelFormulas,
				PreserveExcelFormatting = workbookSettings.PreserveExcelFormatting,
				ApplyDorriliaStyling = workbookSettings.ApplyDorriliaStyling,
				DisplayConnectionDetails = workbookSettings.DisplayConnectionDetails,
				InsertNewMembersOnRefresh = workbookSettings.InsertNewMembersOnRefresh,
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
		/// This overload also needs a non-null stored instance; it returns a new WorkbookSettings
		/// and leaves the stored object untouched.
		/// </summary>
		internal static IWorkbookSettings Create(WorkbookSettings_V1_0 workbookSettings)
		{
			// The property order matches the other overload, so a missing or extra line shows up
			// when the two are compared.
			return new WorkbookSettings()
			{
				PreserveExcelFormulas = workbookSettings.PreserveExcelFormulas,
				PreserveExcelFormatting = workbookSettings.PreserveExcelFormatting,
				ApplyDorriliaStyling = workbookSettings.ApplyDorriliaStyling,
				DisplayConnectionDetails = workbookSettings.DisplayConnectionDetails,
				InsertNewMembersOnRefresh = workbookSettings.InsertNewMembersOnRefresh,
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
