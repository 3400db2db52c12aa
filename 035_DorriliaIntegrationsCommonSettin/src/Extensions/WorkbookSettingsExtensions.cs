using System.Collections.Generic;
using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Extensions
{
    /// <summary>
    /// Pivot and filter options the GUI reads from workbook settings. No settings file or workbook stores
    /// them, so every workbook has the defaults: all options off, no environments and none selected.
    /// </summary>
    public static class WorkbookSettingsExtensions
    {
        extension(IWorkbookSettings settings)
        {
            public List<IEnvironmentSettings> Environments => new List<IEnvironmentSettings>();
            public string SelectedUniversalLoginEnvironment => null;
            public bool UseDefaultModuleFilterSwitches => false;
            public bool GroupByCode => false;
            public bool GroupByListName => false;
            public bool GroupByModuleName => false;
            public bool GroupByDimensionName => false;
            public bool SuppressZeroes => false;
            public bool IgnoreDimensionOrder => false;
            public bool AscendingOrder => false;
            public bool EnableColorCoding => false;
            public bool IdAndNameSelected => false;
            public bool TreatBlankSortCellsAsZero => false;
            public bool PushChangesToDorrilia => false;
            public bool ClearCellBackground => false;
            public bool ValidateDisabledCells => false;
            public bool UseKeyColumnDataFormat => false;
            public bool AggregateDuplicates => false;
        }
    }
}
