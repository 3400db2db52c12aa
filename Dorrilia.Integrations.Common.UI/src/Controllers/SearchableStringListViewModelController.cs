/*
 * Specialises the searchable list controller for strings keyed by int. It uses a case-insensitive
 * substring filter: blank search text matches everything, and otherwise an item matches if it
 * contains the trimmed text. For example, "Apple" matches " PL ".
 */
using System;
using System.Reactive.Concurrency;
using Dorrilia.Integrations.Common.UI.Interfaces;
using DynamicData;

namespace Dorrilia.Integrations.Common.UI.Controllers
{
    public class SearchableStringListViewModelController : SearchableListViewModelController<string, int>
    {
        public SearchableStringListViewModelController(IScheduler scheduler, ISharedStringProvider sharedStringProvider, Func<SourceCache<string, int>> dataInjector) 
            : base(scheduler, sharedStringProvider, (item, searchString) => string.IsNullOrWhiteSpace(searchString) || item.ToLowerInvariant().Contains(searchString.ToLowerInvariant().Trim()), dataInjector)
        {
        }
        
        /// <summary>
        /// With no injected data, each controller gets its own new, empty cache.
        /// </summary>
        public SearchableStringListViewModelController(IScheduler scheduler, ISharedStringProvider sharedStringProvider)
            : base(scheduler, sharedStringProvider, (item, s) => string.IsNullOrWhiteSpace(s) || item.ToLowerInvariant().Contains(s.ToLowerInvariant().Trim()), CreateSharedCacheProvider())
        {
        }

        private static Func<SourceCache<string, int>> CreateSharedCacheProvider()
        {
            // Equal strings produce the same key, so adding a duplicate replaces the existing
            // entry instead of listing it twice.
            var cache = new SourceCache<string, int>(s => s.GetHashCode());
            // Returns the same instance on every call, so both connections bind one cache.
            return () => cache;
        }
    }
}
