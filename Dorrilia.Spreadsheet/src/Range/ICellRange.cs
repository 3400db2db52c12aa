using Dorrilia.CoreLib.Collections.Generic2d;
using System.Collections.Generic;
using Dorrilia.Spreadsheet.Cell;

namespace Dorrilia.Spreadsheet.Range
{
    /// <summary>
    /// The range interface exposing all possible operations on ranges.
    /// </summary>
    public interface ICellRange : IRange, IEnumerable2d<PositionedCell>
    {
        /// <summary>
        /// Gets horizontal lines of the positioned cells.
        /// </summary>
        IEnumerable<ICellLine> GetRowEnumerable();

        /// <summary>
        /// Gets vertical lines of the positioned cells.
        /// </summary>
        IEnumerable<ICellLine> GetColumnEnumerable();
    }
}
