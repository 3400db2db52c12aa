using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Spreadsheet.Cell;
using System.Collections.Generic;

namespace Dorrilia.Spreadsheet.Range
{
    /// <summary>
    /// Interface for a range whose shape can be changed.
    /// </summary>
    public interface IMutableShapeRange : ICellRange
    {
        /// <summary>
        /// Translated the entire range to a different position.
        /// Takes current position + delta as the new position.
        /// </summary>
        /// <param name="delta"></param>
        void Translate(ImmutableVector delta);

        /// <summary>
        /// Create a new row before the first row.
        /// </summary>
        ICellLine AddFirstRow(IEnumerable<ICell> items);

        /// <summary>
        /// Create a new row before the provided row.
        /// </summary>
        /// <param name="row">The reference row.</param>
        ICellLine AddBeforeRow(ICellLine row, IEnumerable<ICell> items);

        /// <summary>
        /// Create a new row after the provided row.
        /// </summary>
        /// <param name="row">The reference row.</param>
        ICellLine AddAfterRow(ICellLine row,  IEnumerable<ICell> items);

        /// <summary>
        /// Create a new row after the last row.
        /// </summary>
        ICellLine AddLastRow( IEnumerable<ICell> items);

        /// <summary>
        /// Create a new column before the first column.
        /// </summary>
        ICellLine AddFirstColumn( IEnumerable<ICell> items);

        /// <summary>
        /// Create a new column before the provided column.
        /// </summary>
        /// <param name="column">The reference column.</param>
        ICellLine AddBeforeColumn(ICellLine column,  IEnumerable<ICell> items);

        /// <summary>
        /// Create a new column after the provided column.
        /// </summary>
        /// <param name="column">The reference column.</param>
        ICellLine AddAfterColumn(ICellLine column,  IEnumerable<ICell> items);

        /// <summary>
        /// Create a new column after the last column.
        /// </summary>
        ICellLine AddLastColumn( IEnumerable<ICell> items);

        /// <summary>
        /// Clears the current shape to an empty shape.
        /// </summary>
        void Clear();

        /// <summary>
        /// Removes the first row from the shape.
        /// </summary>
        void RemoveFirstRow();

        /// <summary>
        /// Removes the provided row from the shape.
        /// </summary>
        /// <param name="row">The reference row.</param>
        void RemoveRow(ICellLine row);

        /// <summary>
        /// Removes the last row from the shape.
        /// </summary>
        void RemoveLastRow();

        /// <summary>
        /// Removes the first column from the shape.
        /// </summary>
        void RemoveFirstColumn();

        /// <summary>
        /// Removes the provided column from the shape.
        /// </summary>
        /// <param name="column">The reference column.</param>
        void RemoveColumn(ICellLine column);

        /// <summary>
        /// Removes the last column from the shape.
        /// </summary>
        void RemoveLastColumn();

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
