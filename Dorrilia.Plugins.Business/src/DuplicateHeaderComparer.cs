/*
 * Treats two cell collections as equal when their reference cells hold the same values in the same
 * order, ignoring other cell kinds and positions.
 */
using System;
using System.Linq;
using Dorrilia.Plugins.Business.Cell;
using Dorrilia.Spreadsheet.Cell;

namespace Dorrilia.Plugins.Business
{
    internal class DuplicateHeaderComparer : System.Collections.Generic.IEqualityComparer<System.Collections.Generic.IEnumerable<PositionedCell>>
    {
        /// <summary>
        /// Values [3, 5] and [5, 3] differ; collections without reference cells are all equal.
        /// </summary>
        public bool Equals(System.Collections.Generic.IEnumerable<PositionedCell> x, System.Collections.Generic.IEnumerable<PositionedCell> y) =>
            x.Select(a => a.Cell).OfType<DorriliaReferenceCell>().Select(b => b.Value)
                .SequenceEqual(y.Select(a => a.Cell).OfType<DorriliaReferenceCell>().Select(b => b.Value));

        /// <summary>
        /// A sum ignores order, so equal sequences always share a hash.
        /// </summary>
        public int GetHashCode(System.Collections.Generic.IEnumerable<PositionedCell> obj) =>
            (int)obj.Select(a => a.Cell).OfType<DorriliaReferenceCell>().Select(x => x.Value).Sum();
    }
}
