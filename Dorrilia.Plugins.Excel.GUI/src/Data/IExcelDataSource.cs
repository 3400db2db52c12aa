/*
 * Contract for a source that hands out repositories for cells, named ranges, sheet properties and
 * sheets.
 */
using Dorrilia.Spreadsheet.Repository;

namespace Dorrilia.Plugins.Excel.GUI.Data
{
    internal interface IExcelDataSource
    {
        ICellRepository GetCellRepository();

        INamedRangeRepository GetNamedRangeRepository();

        ISheetPropertyRepository<object> GetSheetPropertyRepository();

        ISheetRepository GetSheetRepository();
    }
}
