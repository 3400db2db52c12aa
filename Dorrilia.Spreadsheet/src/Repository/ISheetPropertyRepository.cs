using System.Threading.Tasks;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Spreadsheet.Repository
{
    /// <summary>
    /// Defines a repository for working with spreadsheet properties
    /// </summary>
    /// <typeparam name="T">The type of value the spreadsheet property can have</typeparam>
    public interface ISheetPropertyRepository<T>
    {
        /// <summary>
        /// Attempts to read the value of the spreadsheet property
        /// </summary>
        /// <param name="sheet">The sheet to read the property from</param>
        /// <param name="propertyName">The name of the property to read</param>
        /// <returns>
        /// A tuple representing two results: <para/>
        /// 1. Indicates if the property was read as a boolean value <para/>
        /// 2. Value of the property if #1 is true, otherwise default value for T
        /// </returns>
        Task<System.Tuple<bool, T>> TryReadAsync(ISheet sheet, string propertyName);

        /// <summary>
        /// Attempts to write the specified name/value as a new or updated property
        /// </summary>
        /// <param name="sheet">The sheet to write the property to</param>
        /// <param name="propertyName">The name of the property to create or update</param>
        /// <param name="propertyValue">The value to write or update to the property</param>
        /// <returns>True if the property was successfully created or updated</returns>
        Task<bool> CreateOrUpdateAsync(ISheet sheet, string propertyName, T propertyValue);

        /// <summary>
        /// Attempt to delete the specified sheet property
        /// </summary>
        /// <param name="sheet">The sheet to delete the property from</param>
        /// <param name="propertyName">The property name to delete</param>
        /// <returns>True if the property does not exist (after completion), false otherwise</returns>
        Task<bool> TryDeleteAsync(ISheet sheet, string propertyName);
    }
}
