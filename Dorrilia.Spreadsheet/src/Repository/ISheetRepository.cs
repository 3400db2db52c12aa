using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Spreadsheet.Enums;
using Dorrilia.Spreadsheet.Sheet;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;

namespace Dorrilia.Spreadsheet.Repository
{
    /// <summary>
    /// An interface for all sheet level operations.
    /// </summary>
    public interface ISheetRepository
    {
        /// <summary>
        /// Creates a new sheet in the workbook. This method also set default rows from A1 to E60.
        /// </summary>
        /// <param name="sheet">The sheet to create.</param>
        Task<bool> Create(ISheet sheet);

        /// <summary>
        /// Creates a new sheet in the workbook in a specified index. This method also set default rows from A1 to E60.
        /// </summary>
        /// <param name="sheet">The sheet to create.</param>
        /// <param name="index">The index to create the sheet.</param>
        Task<bool> Create(ISheet sheet, int index);

        /// <summary>
        /// Reads all available sheets from the current workbook. (Including very hidden one).
        /// </summary>
        /// <returns>All available sheets from the current workbook.</returns>
        Task<IEnumerable<ISheet>> Read();

        /// <summary>
        /// Reads all available sheets from the current workbook.
        /// </summary>
        /// <returns>All available sheets from the current workbook.</returns>
        Task<IEnumerable<ISheet>> Read(bool filterVeryHiddenSheets);

        /// <summary>
        /// Reads a single sheet using its name from the current workbook.
        /// </summary>
        /// <param name="name">The name of the sheet to read.</param>
        /// <returns>A sheet lazily read from the workbook.</returns>
        Task<ISheet> Read(string name);

        /// <summary>
        /// Reads a single sheet from the current workbook using its ID.
        /// </summary>
        /// <param name="id">The ID of the sheet to read.</param>
        /// <returns>A sheet lazily read from the workbook.</returns>
        Task<ISheet> Read(long id);

        /// <summary>
        /// Updates a sheet from current workbook.
        /// </summary>
        /// <param name="sheet">The sheet to update.</param>
        Task<bool> Update(ISheet sheet);

        /// <summary>
        /// Retrieves the name of the current selected sheet from the selected workbook.
        /// </summary>
        Task<string> GetActiveSheetName();

        /// <summary>
        /// Reads the currently selected sheet of the selected workbook as a sheet instance, where
        /// GetActiveSheetName gives only its name.
        /// </summary>
        Task<ISheet> GetActiveSheet();

        /// <summary>
        /// Sets the given sheet as active.
        /// </summary>
        /// <param name="sheet">The sheet to set as active.</param>
        Task<bool> SetActiveSheet(ISheet sheet);

        /// <summary>
        /// Moves a sheet in the current workbook.
        /// </summary>
        /// <param name="sheet">The sheet to move.</param>
        /// <param name="index">The targeted index.</param>
        Task<bool> MoveSheet(ISheet sheet, int index);

        /// <summary>
        /// Sets columns's width of the provided sheet.
        /// </summary>
        /// <param name="sheet">The sheet.</param>
        /// <param name="startIndex">The start index.</param>
        /// <param name="width">The width.</param>
        Task<bool> AutoCellWidth(ISheet sheet, int startIndex, int width);

        /// <summary>
        /// Retrieves the visibility level state of a sheet.
        /// </summary>
        /// <param name="sheet">The sheet.</param>
        /// <returns>The visibility level state.</returns>
        Task<ExcelVisibility?> GetVisibility(ISheet sheet);

        /// <summary>
        /// Sets the visibility state a sheet.
        /// </summary>
        /// <param name="sheet">The sheet name.</param>
        /// <param name="visibility">The visibility level state.</param>
        Task<bool> SetVisibility(ISheet sheet, ExcelVisibility visibility);

        /// <summary>
        /// Reads the colour of the given sheet's tab in the workbook.
        /// </summary>
        Task<Color> GetSheetTabColor(ISheet sheet);

        /// <summary>
        /// Sets the tab colour of the given sheet and reports whether the change was applied.
        /// </summary>
        Task<bool> SetSheetTabColor(ISheet sheet, Color color);

        /// <summary>
        /// Retrieves the index value of a sheet.
        /// </summary>
        /// <param name="sheet">The <see cref="ISheet"/></param>
        /// <returns>The index value.</returns>
        Task<int> GetSheetIndex(ISheet sheet);

        /// <summary>
        /// Verifies if a sheet is locked.
        /// </summary>
        /// <param name="sheet">The <see cref="ISheet"/></param>
        /// <returns>true/false.</returns>
        bool IsSheetLocked(ISheet sheet);

        /// <summary>
        /// Verifies if the active sheet is locked.
        /// </summary>
        /// <returns>true/false.</returns>
        bool IsActiveSheetLocked();

        /// <summary>
        /// Verifies if the workbook is locked.
        /// </summary>
        /// <returns>true/false.</returns>
        bool IsWorkbookLocked();
    }
}
