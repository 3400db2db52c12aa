namespace Dorrilia.Integrations.Common.UI.ViewModels
{
    using DynamicData;
    using DynamicData.Binding;
    using System;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Windows.Input;
    using BaseClasses;
    using Interfaces;
    using ReactiveUI;

    /// <summary>
    ///     Represents a SearchableListViewModel to show a list with a search box to filter.
    /// </summary>
    /// <typeparam name="TObject">Represents the object type being shown on the view</typeparam>
    /// <typeparam name="TKey">Represents the key used to identify objects</typeparam>
    public class SearchableListViewModel<TObject, TKey>
        : ViewModelBase, ISearchableListViewModel<TObject, TKey>
    {
        private string _searchText;

        private TObject _selectedItem;

        /// <summary>
        ///     Gets or sets the ClearSearchTextCommand to clear the text in the filter box.
        /// </summary>
        public ICommand ClearSearchTextCommand { get; set; }

        /// <summary>
        ///     Gets or sets the ClearSelectedItemCommand to clear the selected item.
        /// </summary>
        public ICommand ClearSelectedItemCommand { get; set; }

        /// <summary>
        /// Sets the field directly so the clear works even when AllowNulls is false and the setter
        /// would ignore null.
        /// </summary>
        public void ClearSelectedItem()
        {
            this.RaiseAndSetIfChanged(ref _selectedItem, default, nameof(SelectedItem));
        }

        /// <summary>
        /// Gets the stream to filter the filter predicate.
        /// </summary>
        public ISubject<Func<TObject, bool>> FilterPredicateStream { get; }
        
        /// <summary>
        /// Gets or sets the filter to show in the view.
        /// </summary>
        public Func<TObject, string, bool> UserFilter { get; set; }

        /// <summary>
        /// Gets or sets the source cache to load all items.
        /// </summary>
        public SourceCache<TObject, TKey> SourceCache { get; set; }

        /// <summary>
        /// Gets or sets are any nulls allowed in the list.
        /// </summary>
        public bool AllowNulls { get; set; }

        /// <summary>
        /// Gets the filtered view to display in the view.
        /// </summary>
        public IObservableCollection<TObject> FilteredView { get; }

        /// <summary>
        /// Gets an observable collection of the items in the list.
        /// </summary>
        public IObservableCollection<TObject> Items { get; }

        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set => this.RaiseAndSetIfChanged(ref _searchText, value);
        }

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        public TObject SelectedItem
        {
            get => _selectedItem;
            set
            {
                // With AllowNulls false a null assignment is dropped silently and the old
                // selection stays.
                if (!AllowNulls && value == null)
                {
                    return;
                }

                // Raises the change on every accepted set, even when the value is the same.
                _selectedItem = value;
                this.RaisePropertyChanged(nameof(SelectedItem));
            }
        }

        /// <summary>
        /// Creates the stream and both collections; SourceCache, UserFilter and the commands stay
        /// null until the caller sets them.
        /// </summary>
        public SearchableListViewModel()
        {
            FilterPredicateStream = new Subject<Func<TObject, bool>>();
            FilteredView = new ObservableCollectionExtended<TObject>();
            Items = new ObservableCollectionExtended<TObject>();
        }
    }
}
