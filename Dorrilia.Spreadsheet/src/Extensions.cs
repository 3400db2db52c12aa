/*
 * Converts zero-based vectors into absolute A1-style cell references, and filters positioned cells
 * down to the cells of a given type, in one or two dimensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrilia.CoreLib;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Spreadsheet.Cell;

namespace Dorrilia.Spreadsheet
{
    public static class Extensions
    {
        public static string ToExcelReference(this ImmutableVector vector)
        {
            if (vector.X < 0)
                throw new ArgumentException("vector cannot be less than " + ImmutableVector.Zero + " in either dimension");
            if (vector.Y < 0)
                throw new ArgumentException("vector cannot be less than " + ImmutableVector.Zero + " in either dimension");
            // Both coordinates are shifted to one-based before formatting, so (0,0) yields "$A$1"
            // and (27,4) yields "$AB$5".
            return string.Format("${0}${1}", GetExcelColumnName(vector.X + 1), vector.Y + 1);
        }

        private static string GetExcelColumnName(int columnNumber)
        {
            var value = columnNumber;
            var result = string.Empty;
            while (value > 0)
            {
                // Bijective base 26 with no zero digit: for 28, remainder 1 gives B and value
                // becomes 1, then remainder 0 gives A, producing AB; zero or negative input
                // returns an empty string.
                var oneRelativeModuler = (value - 1) % 26;
                result = Convert.ToChar(65 + oneRelativeModuler) + result;
                value = (value - oneRelativeModuler) / 26;
            }
            return result;
        }

        public static IEnumerable<TCell> OfType<TCell>(this IEnumerable<PositionedCell> positionedCells) where TCell : ICell
        {
            // Cells not assignable to TCell are dropped, so the result may be shorter than the
            // input.
            return positionedCells.Select(x => x.Cell).OfType<TCell>();
        }
        public static IEnumerable<IEnumerable<TCell>> OfType2d<TCell>(this IEnumerable<IEnumerable<PositionedCell>> positionedCells) where TCell : ICell
        {
            return positionedCells.Select(line => line.OfType<TCell>());
        }
    }
}
