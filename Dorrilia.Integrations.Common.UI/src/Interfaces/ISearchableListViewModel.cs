/*
 * Contract for a searchable list: search text, full and filtered collections, a selection, and
 * clear commands. It also exposes a predicate stream that a controller pushes into to decide
 * FilteredView's contents.
 */
using System;
using System.Reactive.Subjects;
using System.Windows.Input;
using DynamicData.Binding;
using ReactiveUI;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
    public interface ISearchableListViewModel<T> : IReactiveObject, IHasDisposables, IHasValidation
    {
        bool AllowNulls { get; set; }

        IObservableCollection<T> FilteredView { get; }

        IObservableCollection<T> Items { get; }

        T SelectedItem { get; set; }

        string SearchText { get; set; }

        ICommand ClearSearchTextCommand { get; set; }

        ICommand ClearSelectedItemCommand { get; set; }

        void ClearSelectedItem();

        ISubject<Func<T, bool>> FilterPredicateStream { get; }
    }
}
