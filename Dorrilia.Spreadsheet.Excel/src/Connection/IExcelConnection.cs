using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Cell.Styling;
using Dorrilia.Spreadsheet.Enums;
using Dorrilia.Spreadsheet.Interfaces;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Spreadsheet.Excel.Connection
{
    /// <summary>
    /// Represents an interaction with a Microsoft Excel instance.
    /// </summary>
    public interface IExcelConnection : IDisposable
    {
        /// <summary>
        ///  Gets the Windows Handle to the Excel window associated with this proxy.
        /// </summary>
        long WindowsHandle { get; }

        /// <summary>
        /// Gets all the window handles that belong to the excel application for this <see cref="IExcelConnection"/>.
        /// </summary>
        IEnumerable<long> WindowHandles { get; }

        /// <summary>
        /// Gets the window handles for the specified workbook name.
        /// </summary>
        /// <param name="workbookName">The name of the workbook to get window handles for.</param>
        /// <returns>The window handles.</returns>
        IEnumerable<long> GetWorkbookWindowsHandle(string workbookName);

        /// <summary>
        /// Gets the collection of add-in names in the excel application.
        /// </summary>
        /// <returns>The add-in names.</returns>
        IEnumerable<string> GetAddIns();
        
        /// <summary>
        /// Gets the version of Excel that is being interacted with.
        /// </summary>
        /// <remarks>
        /// e.g. if using Excel 2019, this proeprty will return 16.0.
        /// </remarks>
        double ExcelVersion { get; }
        
        /// <summary>
        /// Gets whether or not the Excel application is ready.
        /// </summary>
        /// <remarks>
        /// If <c>false</c>, the current Excel application cannot be interacted with until it returns to the
        /// ready state.
        /// </remarks>
        bool IsReady { get; }
        
        /// <summary>
        /// Gets whether or not a cell in the application is currently being edited.
        /// </summary>
        bool IsEditing { get; }
        
        /// <summary>
        /// Gets whether or not screen updating is enabled for the Excel application.
        /// </summary>
        bool IsApplicationScreenUpdatesEnabled { get; }

        /// <summary>
        /// Gets whether or not the worksheet 'used range' is different to and comes before row 1 column 1.
        /// e.g. a cell with some content outside of the 'normal' bounds of a worksheet.
        /// </summary>
        /// <returns>The boolean result.</returns>
        bool DoesWorksheetAlreadyHaveData();
        
        /// <summary>
        /// Checks if version 3.0 of the add-in is installed.
        /// </summary>
        /// <param name="addinName">The name of the Dorrilia add-in that is installed.</param>
        /// <returns>True if version 3.0 is installed.</returns>
        bool IsVersion_3_0_Installed(out string addinName);

        /// <summary>
        /// Gets the names of all loaded workbooks.
        /// </summary>
        /// <returns>The names of the workbooks.</returns>
        List<string> GetWorkbooks();

        /// <summary>
        /// Gets whether or not the sheet is locked or in a structure that has been locked.
        /// </summary>
        bool IsActiveSheetLocked { get; }

        /// <summary>
        /// Gets whether or not the workbook structure is locked but the worksheet is not.
        /// </summary>
        bool IsWorkbookStructureLocked { get; }

        /// <summary>
        /// Gets the formula from the cell at the given position.
        /// </summary>
        /// <param name="sheet">The sheet containing the cell.</param>
        /// <param name="position">The position of the cell relative to the sheets <see cref="ISheet.Origin"/>.</param>
        /// <returns>The Excel formula of the cell.</returns>
        Task<string> GetLocalFormulaChoose(ISheet sheet, ImmutableVector position);

        /// <summary>
        /// Returns <see cref="IDisposable"/> that handles managing the status of user interacting with the Excel application
        /// while synchronising. Disabling interaction, will prevent users using the application or them being able
        /// to make modifications via keyboard shortcuts. It <b>does not</b> prevent macros.
        /// </summary>
        /// <returns>The <see cref="IDisposable"/> object responsible for managing disabling interaction.</returns>
        IDisposable WithoutInteraction();
        
        /// <summary>
        /// Returns <see cref="IDisposable"/> that handles managing the screen updating status during synchronisation
        /// operations, that indefinitely disable Excel screen updates.
        /// </summary>
        /// <returns>The <see cref="IDisposable"/> object responsible for managing disabling screen updates.</returns>
        Task<IDisposable> WithoutScreenUpdates();
        
        /// <summary>
        /// Returns <see cref="IDisposable"/> that handles managing the calculation status during synchronisation
        /// operations, that indefinitely disable Excel calculations.
        /// </summary>
        /// <returns>The <see cref="IDisposable"/> object responsible for managing disabling calculations.</returns>
        Task<IDisposable> WithoutCalculations();

        /// <summary>
        /// Returns <see cref="IDisposable"/> that handles restoring the cell selection activation position
        /// once the consumer has carried out their work.
        /// </summary>
        /// <returns>The <see cref="IDisposable"/> object responsible for restoring the original cell selection.</returns>
        Task<IDisposable> CaptureSelection();

        /// <summary>
        /// Returns <see cref="IDisposable"/> that handles restoring the Excel workbook activation position
        /// once the consumer has carried out their work. Use this helper with a using block if you need to temporarily
        /// switch to a different workbook and must restore back to the users current workbook on task completion.
        /// </summary>
        /// <returns>The <see cref="IDisposable"/> object responsible for restoring the original Excel workbook selection.</returns>
        Task<IDisposable> WithActiveWorkbook();

        /// <summary>
        /// Gets the name of the currently active workbook in Excel.
        /// </summary>
        /// <returns>The name of the currently active workbook.</returns>
        Task<string> GetNameOfActiveWorkbookAsync();

        /// <summary>
        /// Sets the currently active workbook in Excel. This will fail if the workbook is read-only.
        /// </summary>
        /// <param name="workbookName">The name of the workbook to make the active workbook.</param>
        /// <returns><c>True</c> if the active workbook is successfully set, otherwise <c>false</c>.</returns>
        Task<bool> SetActiveWorkbookAsync(string workbookName);
        
        /// <summary>
        /// Gets the name of the currently active workbook in Excel.
        /// </summary>
        /// <returns>The name of the currently active workbook.</returns>
        string GetNameOfActiveWorkbook();
        
        /// <summary>
        /// Tries to create a backup file.
        /// </summary>
        /// <param name="fileBackupPath">The full path of the file you wish to save the backup to.</param>
        /// <returns><c>True</c> if the workbook was successfully saved, otherwise <c>false</c>. </returns>
        bool TryCreateBackupWithSaveActiveWorkbook(string fileBackupPath);

        /// <summary>
        /// Tries to add a new sheet to the active workbook at the end of the worksheets collection.
        /// </summary>
        /// <param name="sheetName">The name of the new sheet.</param>
        /// <returns>The a tuple with flag indicating whether the sheet was added and the id of the new sheet. </returns>
        Task<(bool added, long SheetID)> TryAddSheet(string sheetName);
        
        /// <summary>
        /// Tries to add a new sheet to the active workbook at the end of the worksheets collection.
        /// </summary>
        /// <param name="sheetName">The name of the new sheet.</param>
        /// <param name="index">The index of the sheet.</param>
        /// <returns>The a tuple with flag indicating whether the sheet was added and the id of the new sheet. </returns>
        Task<(bool added, long SheetID)> TryAddSheet(string sheetName, int? index);
        
        /// <summary>
        /// Moves the sheet with the given name to the given index. The result reports whether the
        /// move succeeded, in the same way as the other Try members.
        /// </summary>
        Task<bool> TryMoveSheet(string sheetName, int givenIndex);
        /// <summary>
        /// Gets a sequence of worksheets from all workbooks in the Excel application.
        /// </summary>
        /// <param name="filterVeryHiddenSheets"><c>True</c> to filterout <see cref="Microsoft.Office.Interop.Excel.XlSheetVisibility.xlSheetVeryHidden"/> sheets.</param>
        /// <returns>The sequence of worksheet update models which contains the unique worksheet and books ids.</returns>
        Task<IEnumerable<(long sheetId, string sheetName)>> GetSheets(bool filterVeryHiddenSheets);
        
        /// <summary>
        /// Gets a sequence of the worksheet ids and their names from all workbooks in the Excel application.
        /// </summary>
        Task<IEnumerable<(long sheetId, string sheetName)>> GetSheets();
        
        /// <summary>
        /// Gets a sequence of the worksheet ids and their names from the specified workbook in the Excel application.
        /// </summary>
        /// <param name="workbookName">The name of the workbook.</param>
        Task<IEnumerable<(long sheetId, string sheetName)>> GetSheets(string workbookName);
        
        /// <summary>
        /// Gets a sequence of the worksheet ids and their names from the specified workbook in the Excel application.
        /// </summary>
        /// <param name="workbookName">The name of the workbook.</param>
        /// <param name="filterVeryHiddenSheets"><c>True</c> to filterout <see cref="Microsoft.Office.Interop.Excel.XlSheetVisibility.xlSheetVeryHidden"/> sheets.</param>
        Task<IEnumerable<(long sheetId, string sheetName)>> GetSheets(string workbookName, bool filterVeryHiddenSheets);

        /// <summary>
        /// Gets the name of the currently active worksheet.
        /// </summary>
        /// <returns>The name of the currently active worksheet.</returns>
        Task<string> GetNameOfActiveSheet();

        /// <summary>
        /// Sets the active sheet, switching to and navigating the user to the a worksheet in a workbook from it's
        /// fully qualified name.
        /// </summary>
        /// <param name="fullName">The name of the sheet and the book containing it.</param>
        /// <returns><c>True</c> if successful, otherwise <c>false</c>.</returns>
        Task<bool> SetActiveSheet(string fullName);

        /// <summary>
        /// Auto-fits the width of a range of cells on a worksheet.
        /// </summary>
        /// <param name="sheetId">The id of the worksheet containing the range to be fitted.</param>
        /// <param name="startIndex">The start index of the range to auto fit.</param>
        /// <param name="width">The width to fit the cells too.</param>
        /// <returns><c>True</c> if the width is successfully set, otherwise <c>false</c>.</returns>
        Task<bool> AutoCellWidth(long sheetId, int startIndex, int width);

        /// <summary>
        /// Gets the sheets current visibility property.
        /// </summary>
        /// <param name="sheet">The sheet to get the visibility for.</param>
        /// <returns>The visibility property, or null if the sheet ref is invalid.</returns>
        Task<ExcelVisibility?> GetVisibility(ISheet sheet);

        /// <summary>
        /// Sets the sheets visibility property.
        /// </summary>
        /// <param name="sheet">The sheet to set the visibility for.</param>
        /// <param name="visibility">The visibility to set.</param>
        /// <returns><c>True</c> if setting successful, otherwise <c>false</c>.</returns>
        Task<bool> SetVisibility(ISheet sheet, ExcelVisibility visibility);

        /// <summary>
        /// Gets the sheet tab color.
        /// </summary>
        /// <param name="sheet">The sheet to set the color for.</param>
        /// <returns>The fill color of the tab.</returns>
        Task<Color> GetSheetTabColor(ISheet sheet);

        /// <summary>
        /// Sets the sheet tab color.
        /// </summary>
        /// <param name="sheet">The sheet to set the color for.</param>
        /// <param name="color">The color to set the sheet tab to.</param>
        /// <returns><c>True</c> if the setting operation was successful, otherwise <c>false</c>.</returns>
        Task<bool> SetSheetTabColor(ISheet sheet, Color color);

        /// <summary>
        /// Gets the index of a sheet.
        /// </summary>
        /// <param name="sheet">The sheet to get the index of.</param>
        /// <returns>The index of the worksheet.</returns>
        Task<int> GetSheetIndex(ISheet sheet);

        /// <summary>
        /// Tries to get the bounds of a named range from the workbook.
        /// </summary>
        /// <param name="name">The name of the range to get a rectangle for.</param>
        /// <returns>A tuple with a result and rectangle, <c>true</c> if the range exists, otherwise <c>false</c></returns>
        Task<(bool found, ImmutableRectangle rectangle)> TryGetRangeByName(string name);

        /// <summary>
        /// Tries to get the bounds of a named range from the workbook.
        /// </summary>
        /// <param name="name">The name of the range to get a rectangle for.</param>
        /// <param name="fullWorksheetName">The full name of the worksheet, including book, to get a rectangle for.</param>
        /// <returns>A tuple with a result and rectangle, true if the range exists, otherwise false</returns>
        Task<(bool found, ImmutableRectangle rectangle)> TryGetRangeByName(string name, string fullWorksheetName);

        /// <summary>
        /// Creates a named range (with global scope).
        /// </summary>
        /// <param name="name">The name of the range.</param>
        /// <param name="sheetId">The worksheet name to create the range in.</param>
        /// <param name="rectangle">The positional rectangle of the range in the worksheet.</param>
        /// <returns>Whether or not the operation was successful.</returns>
        Task<bool> CreateNamedRange(string name, long sheetId, ImmutableRectangle rectangle);

        /// <summary>
        /// Deletes the Excel named range with the given name.
        /// </summary>
        /// <param name="name">The name of the named range (this will need to be globally scoped)</param>
        Task<bool> DeleteNamedRange(string name);

        /// <summary>
        /// Deletes the Excel named range with the given name that is scoped to the given worksheet.
        /// </summary>
        /// <param name="name">The name of the named range.</param>
        /// <param name="worksheetName">The name of the worksheet that the named range is scoped to.</param>
        Task<bool> DeleteNamedRange(string name, string worksheetName);

        /// <summary>
        /// Gets all auto filters in the worksheet.
        /// </summary>
        /// <param name="sheet">The sheet to get the auto filters from.</param>
        /// <returns>A sequence of arrays with two elements representing the column number of the filter button and the filter label.</returns>
        List<object[]> GetAutoFilters(ISheet sheet);
        
        /// <summary>
        /// Removes all auto filters from in the worksheet.
        /// </summary>
        /// <param name="sheet">The sheet to remove all auto filters from.</param>
        /// <returns><c>True</c> if successful, otherwise <c>false</c>.</returns>
        bool RemoveAutoFilters(ISheet sheet);

        /// <summary>
        /// Gets the position of the active cell in the application.
        /// </summary>
        /// <returns>The position of the active cell.</returns>
        Task<ImmutableVector> GetActiveCellPosition();

        /// <summary>
        /// Sets the active cell position for the current workbook.
        /// </summary>
        /// <param name="sheet">The sheet the cell is on.</param>
        /// <param name="x">The x location of the cell.</param>
        /// <param name="y">The y location of the cell.</param>
        /// <returns><c>True</c> if successful, otherwise <c>false</c></returns>
        Task<bool> SetActiveCellPositionAsync(ISheet sheet, int x, int y);

        /// <summary>
        /// Gets the cells values for the given rectangle.
        /// </summary>
        /// <param name="sheetID">The id of the sheet to get the values from.</param>
        /// <param name="rectangle">The rectangle to get values for.</param>
        /// <returns>The cell values.</returns>
        Task<object[,]> GetCellValues(long sheetID, ImmutableRectangle rectangle);

        /// <summary>
        /// Gets the cells values for the given rectangle.
        /// </summary>
        /// <param name="sheetID">The id of the sheet to get the values from.</param>
        /// <param name="rectangle">The rectangle to get values for.</param>
        /// <returns>The cell values.</returns>
        Task<object[,]> GetCellValues(long sheetID, Int32Rect rectangle);

        /// <summary>
        /// Sets the given value in the cell at the specified position.
        /// </summary>
        /// <param name="sheetID">The id of the sheet to set the values on.</param>
        /// <param name="position">The position of the cell.</param>
        /// <param name="values">The values to set in the cell</param>
        /// <returns><c>True</c> if the value could be set, otherwise <c>false</c>. </returns>
        Task<bool> SetCellValues(long sheetID, ImmutableVector position, object[,] values);

        /// <summary>
        /// Sets the given value in the cell at the specified position.
        /// </summary>
        /// <param name="sheetID">The id of the sheet to set the values on.</param>
        /// <param name="position">The position of the cell.</param>
        /// <param name="value">The values to set in the cell</param>
        /// <returns><c>True</c> if the value could be set, otherwise <c>false</c>. </returns>
        Task<bool> SetCellValue(long sheetID, ImmutableVector position, object value);

        /// <summary>
        /// Gets the cells formats for the given rectangle.
        /// </summary>
        /// <param name="sheetID">The id of the sheet to get the formats from.</param>
        /// <param name="rectangle">The rectangle to get formats for.</param>
        /// <returns>The cell formats.</returns>
        Task<string[,]> GetCellFormats(long sheetID, ImmutableRectangle rectangle);

        /// <summary>
        /// Sets the cells format for the given rectangle.
        /// </summary>
        /// <param name="sheetID">The id of the sheet to get the formats from.</param>
        /// <param name="rectangle">The rectangle to get formats for.</param>
        /// <param name="format">The format to set.</param>
        /// <returns><c>True</c> if successfull, otherwise <c>false</c>.</returns>
        Task<bool> SetCellFormats(long sheetID, ImmutableRectangle rectangle, string format);

        /// <summary>
        /// Sets the cell style for the given rectangle.
        /// </summary>
        /// <param name="sheetID">The id of the sheet to set the styles on.</param>
        /// <param name="rectangle">The rectangle to set the style for.</param>
        /// <param name="style">The style to set.</param>
        /// <returns><c>True</c> if successfull, otherwise <c>false</c>.</returns>
        Task<bool> SetCellStyles(long sheetID, ImmutableRectangle rectangle, CellStyle style);

        /// <summary>
        /// Sets the cell style for the given rectangles.
        /// </summary>
        /// <param name="sheetID">The id of the sheet to set the styles on.</param>
        /// <param name="rectangles">The rectangle to set the style for.</param>
        /// <param name="style">The style to set.</param>
        /// <returns><c>True</c> if successful, otherwise <c>false</c>.</returns>
        Task<bool> SetCellStyles(long sheetID, IEnumerable<ImmutableRectangle> rectangles, CellStyle style);

        /// <summary>
        /// Gets the cell formulas for the given rectangle.
        /// </summary>
        /// <param name="sheetID">The id of the sheet to get the formulas from.</param>
        /// <param name="rectangle">The rectangle to get formulas for.</param>
        /// <returns>The cell formulas.</returns>
        Task<string[,]> GetCellFormulas(long sheetID, ImmutableRectangle rectangle);

        /// <summary>
        /// Gets the cell formulas for the given rectangle.
        /// </summary>
        /// <param name="sheetID">The id of the sheet to get the formulas from.</param>
        /// <param name="rectangle">The rectangle to get formulas for.</param>
        /// <returns>The cell formulas.</returns>
        Task<string[,]> GetCellFormulas(long sheetID, Int32Rect rectangle);

        /// <summary>
        /// Gets whether the cells contained within the given rectangle have formula.
        /// </summary>
        /// <param name="sheetID">The id of the sheet to get the formulas from.</param>
        /// <param name="rectangle">The rectangle to get formulas for.</param>
        /// <returns>For each cell, <c>true</c> if it has a formula, otherwise <c>false</c>.</returns>
        Task<bool[,]> GetCellHasFormulas(long sheetID, ImmutableRectangle rectangle);

        /// <summary>
        /// Gets whether the cells contained within the given rectangle have formula.
        /// </summary>
        /// <param name="sheetID">The id of the sheet to get the formulas from.</param>
        /// <param name="rectangle">The rectangle to get formulas for.</param>
        /// <returns>For each cell, <c>true</c> if it has a formula, otherwise <c>false</c>.</returns>
        Task<bool[,]> GetCellHasFormulas(long sheetID, Int32Rect rectangle);

        /// <summary>
        /// Gets whether the cell at the given position have formula.
        /// </summary>
        /// <param name="sheetID">The id of the sheet to get the formulas from.</param>
        /// <param name="position">The position of the cell.</param>
        /// <returns><c>True</c> if the cell has a formula, otherwise <c>false</c>.</returns>
        Task<bool> GetCellHasFormula(long sheetID, ImmutableVector position);

        /// <summary>
        /// Sets the cells formula for the given positions.
        /// </summary>
        /// <param name="sheetID">The id of the sheet to set the cells formula on.</param>
        /// <param name="cells">The positions of the cells to set the formulas for.</param>
        /// <returns><c>True</c> if successfull, otherwise <c>false</c>. </returns>
        Task<bool> SetCellFormulas(long sheetID, params PositionedCell[] cells);

        /// <summary>
        /// Sets the cell formula. 
        /// </summary>
        /// <param name="sheetID">The id of the sheet in which to set the cell formulas.</param>
        /// <param name="shape">Defines the shape of the range of cells that will have their formulas inserted.</param>
        /// <param name="formula">The value to set, can be a string (i.e. a formula) or a two dimensional array of formulae. </param>
        /// <returns><c>True</c> if successful, otherwise <c>false</c>.</returns>
        Task<bool> SetCellFormulas(long sheetID, ImmutableRectangle shape, string formula);

        /// <summary>
        /// Sets the cell formula based on the arguments.
        /// </summary>
        /// <param name="sheetID">The id of the sheet in which to set the cell formulas.</param>
        /// <param name="formulas">The arguments to set formulae with.</param>
        /// <returns><c>true</c> if successful, otherwise <c>false</c> </returns>
        Task<bool> SetCellFormulas(long sheetID, params (ImmutableRectangle rectangle, string Formula)[] formulas);

        /// <summary>
        /// Sets the cell formula. 
        /// </summary>
        /// <param name="sheet">The sheet to set the cells formula on.</param>
        /// <param name="offset">The position of the cell (relative to the sheet).</param>
        /// <param name="formula">The formula to set in the cell. </param>
        /// <returns><c>True</c> if successful, otherwise <c>false</c>.</returns>
        Task<bool> SetCellFormula(ISheet sheet, ImmutableVector offset, object formula);

        /// <summary>
        /// Sets the cell formulas for the given rectangle.
        /// </summary>
        /// <param name="sheet">The sheet to set the cells formula on.</param>
        /// <param name="x">The x value of the origin.</param>
        /// <param name="y">The y value of the origin.</param>
        /// <param name="width">The width of the destination.</param>
        /// <param name="height">The height of the destination.</param>
        /// <param name="formulas">The formulas to apply to the cells.</param>
        /// <returns><c>True</c> if successful, otherwise <c>false</c>.</returns>
        Task<bool> SetCellFormulas(ISheet sheet, int x, int y, int width, int height, object[,] formulas);

        /// <summary>
        /// Clears the cell.
        /// </summary>
        /// <param name="sheetID">The sheet to clear the container from.</param>
        /// <param name="rectangle">The rectangle to clear.</param>
        /// <returns>True if successful, otherwise false.</returns>
        Task<bool> ClearCells(long sheetID, ImmutableRectangle rectangle);

        /// <summary>
        /// Processes the cell response, returning a value or null depending on the type of response.
        /// </summary>
        /// <param name="cellValue">The cell's value.</param>
        /// <returns>On success, the cell value, otherwise null.</returns>
        object TryNulify(object cellValue);

        /// <summary>
        /// Inserts cell(s) into the given rectangle.
        /// </summary>
        /// <param name="sheetId">The id of the sheet to make the modification to.</param>
        /// <param name="rectangle">The rectangle of cells to insert in the area of.</param>
        /// <param name="direction">The direction to shift any cells already in the area.</param>
        /// <returns><c>True</c> if the insert was successful, otherwise <c>false</c>.</returns>
        Task<bool> Insert(long sheetId, ImmutableRectangle rectangle, ModificationDirection direction);

        /// <summary>
        /// Clears the cells in the specified sheet for the given <paramref name="rectangle"/>  and moves other cells 
        /// to fill the void based on the given <paramref name="direction"/>.
        /// </summary>
        /// <param name="sheetId">The id of the sheet.</param>
        /// <param name="rectangle">The target rectangle.</param>
        /// <param name="direction">The direction to shift cells.</param>
        /// <returns>True if successful, otherwise false.</returns>
        Task<bool> Delete(long sheetId, ImmutableRectangle rectangle, ModificationDirection direction);

        /// <summary>
        /// Occurs when a worksheet is activated.
        /// </summary>
        event WorksheetEvent OnSheetActivated;

        /// <summary>
        /// Occurs when a worksheet is deactivated.
        /// </summary>
        event WorksheetEvent OnSheetDeactivated;

        /// <summary>
        /// Occurs when a worksheet is deleted.
        /// </summary>
        event WorksheetEvent OnSheetDeleted;

        /// <summary>
        /// Occurs when a workbook is activated.
        /// </summary>
        event WorkbookEvent OnWorkbookActivate;

        /// <summary>
        /// Occurs when a workbook is closed.
        /// </summary>
        event WorkbookEvent OnWorkbookClosed;

        /// <summary>
        /// Occurs when a window is activated.
        /// </summary>
        event WorkbookEvent OnWindowActivated;

        /// <summary>
        /// Occurs when all workbooks have been closed.
        /// </summary>
        event WorkbookEvent OnAllWorkbooksClosed;

        /// <summary>
        /// Occurs when a sheet changes.
        /// </summary>
        event WorkbookEvent OnSheetChange;

        /// <summary>
        /// Subscribes to the changes made on the sheet with the given name.
        /// </summary>
        /// <param name="sheetName">The name of the sheet to track changes on.</param>
        /// <returns>The observer of the sheet changes.</returns>
        ISheetChangeObserver SubscribeToSheetChanges(string sheetName);

        /// <summary>
        /// Notifies the user then closes the excel application.
        /// </summary>
        /// <param name="promptSave"><c>True</c> to prompt users to save.</param>
        void CloseExcel(bool promptSave = true);

        /// <summary>
        /// Prompts the user with a save as dialog so they can create a backup copy of the workbook. 
        /// </summary>
        /// <param name="filePath">The fully qualified file path of the destination directory, file name and file extension.</param>
        /// <param name="fileBackupPath">Returns the  path and file name of the the saved backup file.</param>
        /// <returns><c>True</c> if the workbook was saved successfully, otherwise <c>false</c>. </returns>
        bool TryShowBackUpSaveAsFileDialog(string filePath, out string fileBackupPath);

        /// <summary>
        /// Closes the current active Excel workbook.
        /// </summary>
        void CloseActiveWorkbook();

        /// <summary>
        /// Loads the given workbook if it exists.
        /// </summary>
        /// <param name="filePath">The fully qualified file path to the file with the file name and extension.</param>
        /// <returns><c>True</c> if the file was loaded successfully, otherwise <c>false</c>.</returns>
        /// <exception cref="System.IO.FileNotFoundException">If the given file path was not found.</exception>
        bool OpenExistingWorkbook(string filePath);

        /// <summary>
        /// Returns whether or not the specified worksheet is locked.
        /// </summary>
        /// <param name="sheet">The sheet to check.</param>
        /// <returns>True if the sheet is locked.</returns>
        bool IsSheetLocked(ISheet sheet);

        /// <summary>
        /// Reads, writes and deletes a custom property of the named sheet of the active workbook.
        /// </summary>
        bool TryGetSheetProperty(string sheetName, string propertyName, out object propertyValue);

        bool SetSheetProperty(string sheetName, string propertyName, object propertyValue);

        bool TryDeleteSheetProperty(string sheetName, string propertyName);

        /// <summary>Removes the connection stored on the named sheet (its connection list and last retrieved values).</summary>
        void RemoveConnectionFromWorkBook(string sheetName);
    }

    /// <summary>
    /// Handles an event raised for a workbook.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="workbook">The name of the workbook.</param>
    public delegate void WorkbookEvent(object sender, string workbook);

    /// <summary>
    /// Handles an event raised for a worksheet.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="sheet">The name of the worksheet.</param>
    public delegate void WorksheetEvent(object sender, string sheet);
}
