using System.Threading.Tasks;
using Dorrilia.Spreadsheet.Interfaces;
using Microsoft.Office.Interop.Excel;

namespace Dorrilia.Spreadsheet.Excel.Interfaces
{
    /// <summary>
    /// Allows access to Excel <see cref="Workbook"/> instances.
    /// </summary>
    internal interface IWorkbookProvider
    {
        /// <summary>
        /// Gets a task from the given name of the workbook.
        /// matches the unique identity of a given domain model.
        /// </summary>
        /// <param name="name">Workbook name.</param>
        /// <returns>
        /// A task to get a workbook by the given name.
        /// </returns>
        Task<Workbook> GetWorkbookAsync(string name);

        /// <summary>
        /// Gets a task to gets the COM workbook that is associated with <paramref name="workbookProxy"/>,
        /// matches the unique identity of a given <see cref="IWorkbookProxy"/>.
        /// </summary>
        /// <param name="workbookProxy">Workbook proxy domain model.</param>
        /// <returns>
        /// A task to get the COM workbook associated with <paramref name="workbookProxy"/>.
        /// </returns>
        Task<Workbook> GetWorkbookAsync(IWorkbookProxy workbookProxy);
        
        /// <summary>
        /// Gets the active workbook from the Excel application.
        /// </summary>
        /// <returns><see cref="Workbook"/> which is the currently active workbook in the Excel application.  </returns>
        Task<Workbook> GetCurrentWorkbook();

        /// <summary>
        /// Tries to get a COM <see cref="Workbook"/> from the currently active workbook the given name.
        /// </summary>
        /// <param name="name">Workbook name to search for.</param>
        /// <param name="workbook">COM Workbook instance from the currently active workbook in Excel application.</param>
        /// <returns>
        /// <c>True</c> if the COM Workbook instance is found, otherwise <c>false</c>.
        /// </returns>
        bool TryGetWorkbook(string name, out Workbook workbook);
    }
}
