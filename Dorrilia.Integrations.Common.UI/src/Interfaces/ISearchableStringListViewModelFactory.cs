/*
 * Names the async view model factory for SearchableListViewModel<string, int>; the interface adds
 * no members.
 */
using Dorrilia.Integrations.Common.UI.ViewModels;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
    public interface ISearchableStringListViewModelFactory : IAsyncViewModelFactory<SearchableListViewModel<string, int>>
    {
    }
}
