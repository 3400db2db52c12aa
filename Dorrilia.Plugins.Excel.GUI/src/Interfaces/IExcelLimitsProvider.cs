/*
 * Read-only Excel size limits for cells, members, dimensions, rows and columns, all typed int
 * except the 32-bit cell limit, which is a long.
 */
namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IExcelLimitsProvider
    {
        int WritableDataCellLimit { get; }
        int DataCellLimit { get; }
        int DimensionMemberLimit { get; }
        int OptimalPerformanceThreshold { get; }
        int MaxRowDimensions { get; }
        int MaxColumnDimensions { get; }
        int MaxRowCellLimit { get; }
        int MaxColumnCellLimit { get; }

        long _32bitCellLimit { get; }
    }
}
