using Dorrilia.CoreLib.Hashing;
using Dorrilia.Spreadsheet.Range;
using System.Collections.Generic;

namespace Dorrilia.Plugins.Business.Interfaces
{
    /// <summary>
    /// Handles reading an <see cref="IIndexedRange"/> into an <see cref="IDictionary{TKey,TValue}"/> with the key being based of the items dimension members
    /// </summary>
    public interface IRangeValuesReader<T>
    {
        /// <summary>
        /// Reads an <see cref="IIndexedRange"/> into a <see cref="IDictionary{TKey,TValue}"/>.  
        /// </summary>
        /// <param name="range">The range to read.</param>
        /// <returns>The ID's of members (key) and their respective values</returns>
        IDictionary<SeedFactorHash<long>, T> ReadValues(IIndexedRange range);
    }
}
