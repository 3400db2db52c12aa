using System.Threading.Tasks;
using Dorrilia.Spreadsheet.Interfaces;
using Microsoft.Office.Interop.Excel;

namespace Dorrilia.Spreadsheet.Excel.Interfaces
{
    /// <summary>
    /// Allows access to Excel <see cref="Worksheet"/> instances.
    /// </summary>
    internal interface IWorksheetProvider
    {
        /// <summary>
        /// Gets a task to get the COM worksheet that matches the given id i.e. the unique identity of a given domain model.
        /// </summary>
        /// <param name="id">Worksheet id to search for.</param>
        /// <returns>
        /// A task that gets the COM worksheet with the given id.
        /// </returns>
        Task<Worksheet> GetWorksheetAsync(long id);

        /// <summary>
        /// Gets a task to get the COM worksheet that is associated with
        /// <paramref name="worksheetProxy"/>, i.e. the unique identity of a given <see cref="IWorksheetProxy"/>.
        /// </summary>
        /// <param name="worksheetProxy">COM worksheet proxy with identity to search for.</param>
        /// <returns>
        /// A task that gets the COM worksheet associated with <paramref name="worksheetProxy"/>.
        /// </returns>
        Task<Worksheet> GetWorksheetAsync(IWorksheetProxy worksheetProxy);
        
        /// <summary>
        /// Gets a task to get the COM worksheet with the given <paramref name="worksheetName"/> that is associated with
        /// <paramref name="workbookName"/>, i.e. the unique identity of a given <see cref="IWorksheetProxy"/>.
        /// </summary>
        /// <param name="worksheetName">The worksheet name to search for.</param>
        /// <param name="workbookName">The COM workbook name to search in.</param>
        /// <returns>
        /// A task that gets the COM worksheet from <paramref name="workbookName"/> with the name of <paramref name="worksheetName"/>.
        /// </returns>
        Task<Worksheet> GetWorksheetAsync(string worksheetName, string workbookName);

        /// <summary>
        /// Tries to gets the COM worksheet with the given worksheet id in the active workbook, if it exists.
        /// </summary>
        /// <param name="id">The worksheet id to search for.</param>
        /// <param name="worksheet">The COM worksheet found with the given id.</param>
        /// <returns>
        /// <c>True</c> if the COM worksheet with the given id is found, otherwise <c>false</c>.
        /// </returns>
        bool TryGetWorksheet(long id, out Worksheet worksheet);
    }
}
