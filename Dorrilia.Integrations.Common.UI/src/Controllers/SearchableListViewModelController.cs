/*
 * Connects a searchable list view model to a DynamicData source cache. Search text is throttled
 * and turned into a filter predicate, which is pushed into the view model's predicate stream. Two
 * separate cache connections bind the full list and the filtered list on the given scheduler. The
 * controller also creates both clear commands and revalidates the selection whenever it changes.
 * Because the subscriptions method is an iterator, each step, including the command assignments,
 * runs only when enumeration reaches it.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.UI.Controllers.BaseClasses;
using Dorrilia.Integrations.Common.UI.Enumerations;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Models;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;

namespace Dorrilia.Integrations.Common.UI.Controllers
{
    public class SearchableListViewModelController<TObject, TKey> : ViewModelControllerBase<ISearchableListViewModel<TObject>>
    {
        private readonly IScheduler _scheduler;
        private readonly ISharedStringProvider _sharedStringProvider;
        /// <summary>
        /// Receives an item and the current search text, and returns whether that item belongs in
        /// FilteredView.
        /// </summary>
        private readonly Func<TObject, string, bool> _userFilter;
        /// <summary>
        /// Called once for each connection, so Items and FilteredView show the same data only if it
        /// returns the same cache every time.
        /// </summary>
        private readonly Func<SourceCache<TObject, TKey>> _sourceCacheProvider;

        public SearchableListViewModelController(IScheduler scheduler, ISharedStringProvider sharedStringProvider, Func<TObject, string, bool> userFilter, Func<SourceCache<TObject, TKey>> sourceCacheProvider)
        {
            _scheduler = scheduler;
            _sharedStringProvider = sharedStringProvider;
            _userFilter = userFilter;
            _sourceCacheProvider = sourceCacheProvider;
        }

        protected override IEnumerable<IDisposable> InitialiseSubscriptions(ISearchableListViewModel<TObject> viewModel)
        {
            // WhenAnyValue emits the current text at once. The 300 ms throttle then passes on only
            // the last value of a burst: typing "abc" quickly pushes one predicate, for "abc".
            yield return viewModel.WhenAnyValue(vm => vm.SearchText)
                .Throttle(TimeSpan.FromMilliseconds(300))
                  .Subscribe(s =>
                             {
                                 // Each new predicate closes over its own text and replaces the
                                 // previous one, so the filter at the third subscription
                                 // re-evaluates every item.
                                 viewModel.FilterPredicateStream.OnNext(o => _userFilter(o, s));
                             });

            yield return _sourceCacheProvider()
                         .Connect()
                         .ObserveOn(_scheduler)
                         .Bind(viewModel.Items)
                         .Subscribe();

            // FilteredView is filled only through predicates from the stream. The throttled
            // initial text supplies the first predicate after this connection exists.
            yield return _sourceCacheProvider()
                         .Connect()
                         .Filter(viewModel.FilterPredicateStream)
                         .ObserveOn(_scheduler)
                         .Bind(viewModel.FilteredView)
                         .Subscribe();

            // The command is enabled only while SearchText has non-whitespace content. Setting
            // SearchText to null then flows through the throttle as an empty search.
            viewModel.ClearSearchTextCommand = ReactiveCommand.Create(() => viewModel.SearchText = null, viewModel.ObservableForProperty(vm => vm.SearchText, s => !string.IsNullOrWhiteSpace(s)));
            viewModel.ClearSelectedItemCommand = ReactiveCommand.Create(viewModel.ClearSelectedItem);

            // The identity selector passes the whole change, so validation can reach the sender's
            // Items as well as the new value.
            yield return viewModel.WhenAny(vm => vm.SelectedItem, a => a)
                                  .ObserveOn(_scheduler)
                                  .Subscribe(o =>
                                             {
                                                 viewModel.ValidateProperty(() => ValidateSelectedItem(o), nameof(viewModel.SelectedItem));
                                             });
        }

        /// <summary>
        /// A non-null value missing from Items yields one error. Null, or an item in the list,
        /// yields an empty array.
        /// </summary>
        private IEnumerable<IValidationResult> ValidateSelectedItem(IObservedChange<ISearchableListViewModel<TObject>, TObject> observedChange)
        {
            if (observedChange.Value != null && !observedChange.Sender.Items.Contains(observedChange.Value))
            {
                return new IValidationResult[]
                       {
                           new ValidationResult(ValidationResultType.Error, _sharedStringProvider.PleaseSelectAValidItemFromTheList),
                       };
            }

            return new IValidationResult[] { };
        }

        /// <summary>
        /// Completes at once with true, because the data comes from the cache provider.
        /// </summary>
        public override Task<bool> PopulateDataAsync(ISearchableListViewModel<TObject> viewModel)
        {
            return Task.FromResult(true);
        }
    }
}
