using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Spreadsheet.Sheet;
using System;

namespace Dorrilia.Spreadsheet.Range
{
    /// <summary>
    /// An interface for a cell range, with all basic operations to act on the range.
    /// </summary>
    public interface IRange : IEquatable<IRange>
    {
        /// <summary>
        /// Gets the sheet instance the current range operates on.
        /// </summary>
        ISheet Sheet { get; }

        /// <summary>
        /// Gets the shape of the current range.
        /// </summary>
        ImmutableRectangle Shape { get; }

        /// <summary>
        /// Gets the horizontal lower bound of the current range.
        /// </summary>
        int X { get; }

        /// <summary>
        /// Gets the vertical lower bound of the current range.
        /// </summary>
        int Y { get; }

        /// <summary>
        /// Gets the width of the current range.
        /// </summary>
        int Width { get; }

        /// <summary>
        /// Gets the height of the current range.
        /// </summary>
        int Height { get; }

        /// <summary>
        /// The range origin as a vector; pairs with X and Y.
        /// </summary>
        ImmutableVector Offset { get; }

        /// <summary>
        /// The extent as a vector; pairs with Width and Height.
        /// </summary>
        ImmutableVector Size { get; }

        /// <summary>
        /// Subtracts Offset from a sheet position; with Offset (2,3), absolute (5,7) gives relative
        /// (3,4).
        /// </summary>
        ImmutableVector GetRelativePosition(ImmutableVector absolutePosition);

        /// <summary>
        /// Adds Offset to a range-relative position; the inverse of GetRelativePosition.
        /// </summary>
        ImmutableVector GetAbsolutePosition(ImmutableVector relativePosition);
    }
}
