using Dorrilia.Integrations.Common.Classes;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dorrilia.Spreadsheet.Repository
{
    /// <summary>
    /// Defines a generic repository for worksheet specific properties.
    /// </summary>
    public interface IWorksheetPropertyRepository<T>
    {
        /// <summary>
        /// Attempt to read a property from a worksheet.
        /// </summary>
        /// <param name="sheetId">The worksheet id.</param>
        /// <param name="propertyName">The name of the property to read.</param>
        /// <returns>The string value of the property if found.</returns>
        Task<ResultWrapper<T>> TryReadPropertyAsync(long sheetId, string propertyName);

        /// <summary>
        /// Attempts to read multiple worksheet properties.
        /// </summary>
        /// <param name="sheetId">The worksheet id.</param>
        /// <param name="propertyNames">The property names.</param>
        /// <returns>The name -> value properties as a dictionary if found.</returns>
        Task<ResultWrapper<Dictionary<string, object>>> TryReadPropertiesAsync(long sheetId, IEnumerable<string> propertyNames);

        /// <summary>
        /// Attempt to Create or Update a worksheet property property from a worksheet.
        /// </summary>
        /// <param name="sheetId">The worksheet id.</param>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="propertyValue">The property value to write.</param>
        /// <returns>True if successfully written.</returns>
        Task<bool> TryCreateOrUpdatePropertyAsync(long sheetId, string propertyName, T propertyValue);

        /// <summary>
        /// Attempts to delete a property.
        /// </summary>
        /// <param name="sheetId">The worksheet id.</param>
        /// <param name="propertyName">The name of the property to delete.</param>
        /// <returns>True if successfully deleted.</returns>
        Task<bool> TryDeletePropertyAsync(long sheetId, string propertyName);
    }
}
