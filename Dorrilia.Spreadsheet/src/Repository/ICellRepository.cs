using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Interfaces;
using Dorrilia.Spreadsheet.Range;
using Dorrilia.Spreadsheet.Sheet;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dorrilia.Spreadsheet.Repository
{
    /// <summary>
    /// An interface for all cell level operations.
    /// </summary>
    public interface ICellRepository
    {
        /// <summary>
        /// A method that populates a indexed range with the values of an existing Excel shape in a worksheet.
        /// </summary>
        /// <typeparam name="TCell">The cell specifications.</typeparam>
        /// <param name="range">Reference to the range to store all data in.</param>
        Task PopulateIndexedRange<TCell>(IIndexedRange range) where TCell : class, ICell;

        /// <summary>
        /// A method that populates a mutable shape range with the values of an existing Excel shape in a worksheet.
        /// </summary>
        /// <typeparam name="TCell">The cell specifications.</typeparam>
        /// <param name="range">Reference to the range to store all data in.</param>
        /// <param name="size">The size of the shape to read.</param>
        Task PopulateMutableShapeRange<TCell>(IMutableShapeRange range, ImmutableVector size) where TCell : class, ICell;


        /// <summary>
        /// Writes the provided 2d array to Excel.
        /// </summary>
        /// <param name="range">The range to write to Excel.</param>
        /// <param name="applyDorriliaStyling">Flag to automatically try and style the values based on known formulas.</param>
        /// <param name="applyDorriliaFormatting">Flag to automatically try and format the values by scrunching and expanding their value.</param>
        /// <returns>As the operation is asynchronous, only transportation of the array is tracked.</returns>
        Task<bool> Write(ICellRange range, bool applyDorriliaStyling, bool applyDorriliaFormatting, bool preserveExcelFormulas);

        /// <summary>
        /// A method that gets the position of the current active cell.
        /// </summary>
        Task<ImmutableVector> GetActiveCellPosition();

        /// <summary>
        /// A setter method for a single active cell position.
        /// </summary>
        /// <param name="x">The absolute X position of the cell</param>
        /// <param name="y">The absolute Y position of the cell</param>
        /// <returns></returns>
        Task<bool> SetActiveCellPositionAsync(ISheet sheet, int x, int y);

        /// <summary>
        /// Clear all rows and columns inside the given rectangle shape.
        /// </summary>
        /// <param name="sheet">The sheet to clear.</param>
        /// <param name="rectangle">Shape contained in the sheet.</param>
        /// <returns></returns>
        Task<bool> Clear(ISheet sheet, ImmutableRectangle rectangle);

        /// <summary>
        /// Attempt to re-apply a list of cell value changes for a specified worksheet.
        /// </summary>
        /// <param name="sheet">The worksheet.</param>
        /// <param name="cellValueChanges">Observed cell value changes.</param>
        /// <returns>True if successful.</returns>
        Task<bool> ReApplyChangesAsync(ISheet sheet, IEnumerable<ICellValueChange> cellValueChanges);

        /// <summary>
        /// Attempt to discard a list of cell value changes for a specified worksheet.
        /// </summary>
        /// <param name="sheet">The worksheet.</param>
        /// <param name="cellValueChanges">Observed cell value changes.</param>
        /// <returns>True if successful.</returns>
        Task<bool> DiscardChangesAsync(ISheet sheet, IEnumerable<ICellValueChange> cellValueChanges);
    }
}
