using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Spreadsheet.Range;
using System.Collections.Generic;

namespace Dorrilia.Spreadsheet.Sheet
{
    /// <summary>
    /// A single Excel worksheet.
    /// </summary>
    public interface ISheet
    {
        /// <summary>
        /// Gets/Sets the ID of the worksheet.
        /// </summary>
        long ID { get; set; }

        /// <summary>
        /// Gets/Sets the name of the WorkBook this sheet belongs to
        /// </summary>
        string WorkbookName { get; set; }

        /// <summary>
        /// Gets/Sets the name of the worksheet in the file.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets the full name of the worksheet in the file.
        /// </summary>
        string FullName { get; }

        /// <summary>
        /// Gets the presence of pending non-committed operations.
        /// </summary>
        bool HasModifications { get; }

        /// <summary>
        /// Gets the version of the sheet since it was last opened. This is incremented each time a structural and cell value change occurs.
        /// </summary>
        int Version { get; }

        /// <summary>
        /// An operation to insert values into a range shape defined in the operation.
        /// </summary>
        /// <param name="shape">The shape of the area to insert.</param>
        /// <param name="modificationDirection">The direction to shift the existing values to.</param>
        /// <returns>Enumerable of affected ranges.</returns>
        IEnumerable<ICellRange> Insert(ImmutableRectangle shape, ModificationDirection modificationDirection);

        /// <summary>
        /// An operation to delete values into a range shape defined in the operation.
        /// </summary>
        /// <param name="shape">The shape of the area to delete.</param>
        /// <param name="modificationDirection">The direction to shift the values to.</param>
        /// <returns>Ienumerable of affected ranges.</returns>
        IEnumerable<ICellRange> Delete(ImmutableRectangle shape, ModificationDirection modificationDirection);

        /// <summary>
        /// Gets all the modification performed on the sheet.
        /// </summary>
        /// <returns>The enumerable of modifications.</returns>
        IEnumerable<Modification> GetModifications();

        /// <summary>
        /// Clears all modification performed on the sheet.
        /// </summary>
        void ClearModifications();
    }
}
