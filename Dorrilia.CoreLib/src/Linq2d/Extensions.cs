using System;
using System.Collections.Generic;
using System.Linq;
using Dorrilia.CoreLib.Collections.Generic2d;
using Dorrilia.CoreLib.Maths2d;

namespace Dorrilia.CoreLib.Linq2d
{
    /// <summary>
    /// Helpers over two-dimensional data; the first index of T[,] is the row, and in nested
    /// sequences each inner sequence is a line.
    /// </summary>
    public static class Extensions
    {
        public static int GetRowCount<T>(this T[,] array) => array.GetLength(0);

        public static int GetColumnCount<T>(this T[,] array) => array.GetLength(1);

        public static IEnumerable<T> GetRowEnumerable<T>(this T[,] array, int row)
        {
            for (var column = 0; column < array.GetLength(1); column++)
                yield return array[row, column];
        }

        /// <summary>
        /// The rows top to bottom, each as its cells left to right.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> GetRowEnumerable<T>(this T[,] array) =>
            Enumerable.Range(0, array.GetRowCount()).Select(row => array.GetRowEnumerable(row));

        public static IEnumerable<T> GetColumnEnumerable<T>(this T[,] array, int column)
        {
            for (var row = 0; row < array.GetLength(0); row++)
                yield return array[row, column];
        }

        public static IEnumerable<IEnumerable<TResult>> Select2d<TSource, TResult>(this IEnumerable<IEnumerable<TSource>> source, Func<TSource, TResult> selector) =>
            source.Select(line => line.Select(selector));

        /// <summary>
        /// Every combination taking one item from each sequence; the first sequence varies slowest.
        /// E.g. {a,b} x {1,2} gives a1, a2, b1, b2. No sequences give one empty combination.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> CartesianProduct<T>(this IEnumerable<IEnumerable<T>> sequences)
        {
            IEnumerable<IEnumerable<T>> result = new[] { Enumerable.Empty<T>() };
            foreach (var sequence in sequences)
            {
                var items = sequence;
                result = result.SelectMany(prefix => items, (prefix, item) => prefix.Concat(new[] { item }));
            }

            return result;
        }

        /// <summary>
        /// Each inner sequence becomes one row of the view; the first row gives the width.
        /// </summary>
        public static Array2dView<T> ToArray2dView<T>(this IEnumerable<IEnumerable<T>> lines)
        {
            var rows = lines.Select(line => line.ToArray()).ToArray();
            var width = rows.Length == 0 ? 0 : rows[0].Length;
            return new Array2dView<T>((y, x) => rows[y][x], ImmutableVector.Zero, new ImmutableVector(width, rows.Length));
        }
    }
}
