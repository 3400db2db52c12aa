/*
 * Declares flat, per-row and per-column enumeration for 2D collections, with an orientation
 * choosing the flat order.
 */
using System.Collections.Generic;

namespace Dorrilia.CoreLib.Collections.Generic2d
{
    public interface IEnumerable2d<T>
    {
        IEnumerable<T> GetEnumerable(IteratorOrientation orientation);

        IEnumerable<IEnumerable<T>> GetRowEnumerable();

        IEnumerable<IEnumerable<T>> GetColumnEnumerable();
    }

    public enum IteratorOrientation
    {
        Horizontal = 0,
        Vertical = 1,
        /// <summary>
        /// These aliases share the two base values, so switches on Horizontal and Vertical also
        /// cover them.
        /// </summary>
        Row = Horizontal,
        Column = Vertical,
        Right2Down = Horizontal,
        Horizontally = Horizontal, Vertically = Vertical,
    }

    internal enum IteratorDirection
    {
        Forwards = 0, 
        Backwards = 1,
    }
}
