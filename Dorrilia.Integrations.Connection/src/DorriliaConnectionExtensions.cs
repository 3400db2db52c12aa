/*
 * Filters each dimension's metadata list with the caller's predicate and passes the results to
 * CartesianProduct, returning an empty sequence if the dictionary or any of its lists is null or
 * empty.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrilia.CoreLib.Linq2d;
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Integrations.Connection
{
    public static class DorriliaConnectionExtensions
    {
        /// <param name="dimensions">parameter dimensions</param>
        /// <returns>Method returns an enumerable</returns>
        public static IEnumerable<IEnumerable<IDimensionMetaData>> GetMetaData(
            this IDictionary<IPivotable, IList<IDimensionMetaData>> dimensions,
            System.Func<IDimensionMetaData, bool> valid)
        {
            if (dimensions==null ||!dimensions.Any() || dimensions.Any(v => v.Value == null) || dimensions.Any(v => !v.Value.Any()))
                return new IEnumerable<IDimensionMetaData>[] { };
            // Emptiness is checked before filtering, so lists emptied by the predicate still reach
            // CartesianProduct.
            return dimensions.Values.Select(dimension => dimension.Where(valid)).CartesianProduct();
        }
    }
    
}
