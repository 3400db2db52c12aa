/*
 * Generic factory for searchable list view models. Changes to the search text become new filter
 * predicates pushed into the view model's filter stream. Each change to SelectedItem is
 * re-validated against the current Items. No data is loaded: PopulateDataAsync completes at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.UI.Factories.BaseClasses;
using Dorrilia.Integrations.Common.UI.Interfaces;
using ReactiveUI;

namespace Dorrilia.Integrations.Common.UI.Factories
{
    public class SearchableListViewModelFactory<TObject, TKey, TList> : AsyncViewModelFactoryBase<TList>
        where TList : class, ISearchableListViewModel<TObject, TKey>, new()
    {
        private readonly ISharedStringProvider _sharedStringProvider;

        public SearchableListViewModelFactory(ITaskScheduler scheduler, ISharedStringProvider sharedStringProvider) : base(scheduler)
        {
            _sharedStringProvider = sharedStringProvider;
        }

        protected override IEnumerable<IDisposable> InitialiseSubscriptions(TList viewModel)
        {
            // Blank or whitespace text publishes a filter that lets every item through, so
            // clearing the box shows the full list again.
            yield return viewModel.WhenAnyValue(o => o.SearchText)
                .Select(s => string.IsNullOrWhiteSpace(s) ? null : s)
                .Subscribe(s =>
                {
                    // A new predicate is published on every change. For example, typing "ab"
                    // yields a predicate calling UserFilter(o, "ab") for each item.
                    viewModel.FilterPredicateStream.OnNext(
                        o => s == null || viewModel.UserFilter(o, s));
                }, () =>
                {
                    // When the SearchText stream completes, the text is reset to null.
                    viewModel.SearchText = null;
                });

            yield return viewModel.WhenAny(o => o.SelectedItem, a => a)
                .Subscribe(o =>
                {
                });

            yield return Observable.FromEventPattern<PropertyChangedEventArgs>(viewModel, "PropertyChanged")
                .Subscribe(o =>
                {
                    // PropertyChanged fires for every property, so anything but SelectedItem is
                    // ignored here.
                    if (o.EventArgs.PropertyName != "SelectedItem")
                        return;

                    viewModel.ValidateProperty(() => ValidateSelectedItem(viewModel), nameof(viewModel.SelectedItem));
                });
        }

        private IEnumerable<IValidationResult> ValidateSelectedItem(TList viewModel)
        {
            // A null selection counts as valid. Only a selection missing from Items, for example
            // one left over after the list was replaced, produces an error.
            if (viewModel.SelectedItem != null &&
                !viewModel.Items.Contains(viewModel.SelectedItem))
            {
                return new[] { new Models.ValidationResult(Enumerations.ValidationResultType.Error, _sharedStringProvider.PleaseSelectAValidItemFromTheList) };
            }

            // An empty result set means SelectedItem has no validation errors.
            return new IValidationResult[0];
        }

        public override Task<bool> PopulateDataAsync(TList viewModel)
        {
            return Task.FromResult(true);
        }
    }
}
