#nullable enable
namespace Dorrilia.Spreadsheet.Repository
{
    using System;
    using System.Threading.Tasks;
    using Dorrilia.Spreadsheet.Cell;
    using Dorrilia.Spreadsheet.Sheet;

    /// <summary>
    /// Reads and writes the cell values kept in a sheet property.
    /// </summary>
    public interface ILardRepository
    {
        Task<Tuple<bool, IWritableValues<(byte, object)>?>> TryReadAsync(ISheet sheet, string propertyName);

        Task<bool> CreateOrUpdateAsync(ISheet sheet, string propertyName, IWritableValues<(byte, object)> propertyValue);

        Task<bool> TryDeleteAsync(ISheet sheet, string propertyName);
    }
}
#nullable disable
