using Dorrilia.CoreLib.Hashing;
using Dorrilia.Spreadsheet.Models;
using Dorrilia.Spreadsheet.Range;
using System.Collections.Generic;

namespace Dorrilia.Plugins.Business.Interfaces
{
    /// <summary>
    /// Handles comparing a <see cref="IIndexedRange"/> against an <see cref="IDictionary{TKey,TValue}"/> of existing ID's and the corresponding
    /// values to create a new <see cref="IDictionary{TKey,TValue}"/> used to update the changes
    /// </summary>
    public interface IRangeValuesComparer
    {
        /// <summary>
        /// Compares the values of a <see cref="IIndexedRange"/> against an existing set of values.  
        /// </summary>
        /// <param name="range">The current range values.</param>
        /// <param name="oldValues">The old values with their associated Member IDs' (key).</param>
        /// <returns>Returns only the new or different values from the current range.</returns>
        IDictionary<SeedFactorHash<long>, CellValueChange> GetChanges(IIndexedRange range, IEnumerable<(long[] lardId, (byte dataType, object value) values)> oldValues);
    }
}
