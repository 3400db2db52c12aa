using Dorrilia.Integrations.Common.Classes;
using System.Threading.Tasks;

namespace Dorrilia.Spreadsheet.Repository
{
    /// <summary>
    /// Defines a generic repository for workbook specific properties.
    /// </summary>
    public interface IWorkbookPropertyRepository<T>
    {
        /// <summary>
        /// Attempt to read a property from a specific workbook.
        /// </summary>
        /// <param name="workbookName">The name of the workbook.</param>
        /// <param name="propertyName">The name of the property to read.</param>
        /// <returns>The string value of the property if found.</returns>
        Task<ResultWrapper<T>> TryReadPropertyAsync(string workbookName, string propertyName);

        /// <summary>
        /// Attempt to write a property from a specific workbook.
        /// </summary>
        /// <param name="workbookName">The name of the workbook.</param>
        /// <param name="propertyName">The name of the property to read.</param>
        /// <param name="propertyValue">The property value to write.</param>
        /// <returns>True if successfully written.</returns>
        Task<bool> CreateOrUpdatePropertyAsync(string workbookName, string propertyName, T propertyValue);

        /// <summary>
        /// Attempts to delete a property.
        /// </summary>
        /// <param name="workbookName">The name of the workbook.</param>
        /// <param name="propertyName">The name of the property to delete.</param>
        /// <returns>True if successfully deleted.</returns>
        Task<bool> TryDeletePropertyAsync(string workbookName, string propertyName);
    }
}
