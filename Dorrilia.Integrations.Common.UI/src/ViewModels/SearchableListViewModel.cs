/*
 * Holds the state that the searchable list controller drives. Search text and selection raise
 * change notifications. The collections and the predicate stream are created once in the
 * constructor, and the controller binds or pushes into them; this class only stores them.
 */
using System;
using System.Reactive.Subjects;
using System.Windows.Input;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.Properties;
using Dorrilia.Integrations.Common.UI.ViewModels.BaseClasses;
using DynamicData.Binding;
using ReactiveUI;

namespace Dorrilia.Integrations.Common.UI.ViewModels
{
    public class SearchableListViewModel<T> : ViewModelBase, ISearchableListViewModel<T>
    {
        private string _searchText;

        private T _selectedItem;

        public ICommand ClearSearchTextCommand { get; set; }

        public ICommand ClearSelectedItemCommand { get; set; }

        public void ClearSelectedItem()
        {
            // Writes the field directly, bypassing the AllowNulls guard, so the selection can be
            // reset to default even when the setter refuses null.
            this.RaiseAndSetIfChanged(ref _selectedItem, default, nameof(SelectedItem));
        }

        public ISubject<Func<T, bool>> FilterPredicateStream { get; }

        public bool AllowNulls { get; set; }

        public IObservableCollection<T> FilteredView { get; }

        public IObservableCollection<T> Items { get; }

        public string SearchText
        {
            get => _searchText;
            set => this.RaiseAndSetIfChanged(ref _searchText, value);
        }

        public T SelectedItem
        {
            get => _selectedItem;
            set
            {
                // When nulls are not allowed, a null assignment is silently dropped and the
                // previous item stays selected. For a value-type T, this check never matches.
                if (!AllowNulls && value == null)
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _selectedItem, value);
            }
        }

        public SearchableListViewModel()
        {
            // A plain Subject keeps no value, so a predicate pushed before the filter subscribes
            // is lost.
            FilterPredicateStream = new Subject<Func<T, bool>>();
            FilteredView = new ObservableCollectionExtended<T>();
            Items = new ObservableCollectionExtended<T>();
        }
    }
}
