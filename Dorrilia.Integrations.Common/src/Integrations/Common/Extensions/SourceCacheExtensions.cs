/*
 * Wraps a DynamicData cache Lookup in the Try pattern: a bool for found plus an out value.
 */
using DynamicData;
using DynamicData.Kernel;

namespace Dorrilia.Integrations.Common.Extensions
{
    public static class SourceCacheExtensions
    {
        public static bool TryGetByKey<TObject, TKey>(
            this SourceCache<TObject, TKey> sourceCache,
            TKey key,
            out TObject output)
        {
            Optional<TObject> optional = sourceCache.Lookup(key);
            // A missing key sets output to default, e.g. null or 0.
            output = optional.HasValue
                ? optional.Value
                : default(TObject);

            return optional.HasValue;
        }
    }
}
