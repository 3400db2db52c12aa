/*
 * Contract for a searchable list view model built on a DynamicData source cache keyed by TKey. It
 * exposes Items and FilteredView collections, a selected item and the search text. Filtering
 * inputs are a UserFilter function that takes an item and a string and returns bool, and a subject
 * of item predicates. It also requires change notification, logging, validation and disposable
 * registration.
 */
using System;
using System.ComponentModel;
using System.Reactive.Subjects;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using Splat;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
    public interface ISearchableListViewModel<TObject, TKey> :
        IReactiveObject,
        INotifyPropertyChanged,
        INotifyPropertyChanging,
        IEnableLogger,
        IHasDisposables,
        IHasValidation
    {
        bool AllowNulls { get; set; }

        IObservableCollection<TObject> FilteredView { get; }

        IObservableCollection<TObject> Items { get; }

        TObject SelectedItem { get; set; }
        string SearchText { get; set; }

        ICommand ClearSearchTextCommand { get; set; }

        ICommand ClearSelectedItemCommand { get; set; }
        void ClearSelectedItem();

        ISubject<Func<TObject, bool>> FilterPredicateStream { get; }

        Func<
            TObject,
            string,
            bool
        > UserFilter
        {
            get;
            set;
        }

        SourceCache<
            TObject,
            TKey
        > SourceCache
        {
            get;
            set;
        }
    }
}
