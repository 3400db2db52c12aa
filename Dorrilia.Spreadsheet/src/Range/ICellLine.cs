using Dorrilia.CoreLib.Collections.Generic2d;
using Dorrilia.CoreLib.Maths2d;
using System.Collections.Generic;
using Dorrilia.Spreadsheet.Cell;

namespace Dorrilia.Spreadsheet.Range
{
    /// <summary>
    /// Interface for a line of cells in a range.
    /// </summary>
    public interface ICellLine : IEnumerable<PositionedCell>
    {
        /// <summary>
        /// Gets the orientation of the cell line.
        /// </summary>
        IteratorOrientation Orientation { get; }

        /// <summary>
        /// Returns the rectangle covered by this line; one cell wide or tall depending on
        /// Orientation.
        /// </summary>
        ImmutableRectangle ToRectangle();
    }
}
