using Dorrilia.CoreLib.Collections.Generic2d;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Spreadsheet.Cell;

namespace Dorrilia.Spreadsheet.Range
{
    /// <summary>
    /// Interface for a read only range, that can't be changed is it's shape.
    /// </summary>
    public interface IIndexedRange : ICellRange
    {
        /// <summary>
        /// Gets the cell at a position relative to the range origin, not an absolute sheet
        /// position; convert with GetRelativePosition first.
        /// </summary>
        PositionedCell this[ImmutableVector relativePosition] { get; }

        /// <summary>
        /// Same lookup as the vector indexer, taking the relative X and Y separately.
        /// </summary>
        PositionedCell this[int relativeX, int relativeY] { get; }

        /// <summary>
        /// Sets the provided cell to the backing 2d array.
        /// </summary>
        /// <param name="cell">The cell to set into the backing array.</param>
        void SetCell(PositionedCell cell);

        /// <summary>
        /// Gets the cell 2d array of the cell ranges cells.
        /// </summary>
        /// <returns>The cell 2d array.</returns>
        PositionedCell[,] ToArray();

        /// <summary>
        /// Gets the cell array2dview wrapper of the cell ranges cells.
        /// </summary>
        /// <returns>The cell 2d array.</returns>
        Array2dView<PositionedCell> ToArray2dView();
    }
}
