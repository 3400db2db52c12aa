/*
 * Specializes the searchable list factory for string items keyed by int. It installs a
 * case-insensitive substring filter on each view model it creates, before the caller's own
 * initializer runs.
 */
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Models;
using System;
using Dorrilia.Integrations.Common.UI.ViewModels;
using Dorrilia.Integrations.Common.UI.Views;

namespace Dorrilia.Integrations.Common.UI.Factories
{
    public class SearchableStringListViewModelFactory : SearchableListViewModelFactory<string, int, SearchableListViewModel<string, int>>,
                                                         ISearchableStringListViewModelFactory
    {
        public SearchableStringListViewModelFactory(ITaskScheduler scheduler, ISharedStringProvider sharedStringProvider) : base(scheduler,
                                                                                                                                 sharedStringProvider)
        {
        }

        public override System.Threading.Tasks.Task<SearchableListViewModel<string, int>> CreateAsync(Action<SearchableListViewModel<string, int>> preInitializer)
        {
            return base.CreateAsync(o =>
                                    {
                                        // A null, empty or whitespace search matches every item.
                                        // Otherwise both sides are lowercased with the invariant
                                        // culture and the search is trimmed, so "  App " becomes
                                        // "app" and matches "Apple". The caller's initializer runs
                                        // after this line and can replace the filter.
                                        o.UserFilter = (item, searchString) => string.IsNullOrWhiteSpace(searchString) || item.ToLowerInvariant().Contains(searchString.ToLowerInvariant().Trim());
                                        preInitializer?.Invoke(o);
                                    });
        }
    }
}
