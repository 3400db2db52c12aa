using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using Dorrilia.WPF.UI;
using Dorrilia.WPF.UI.Commands;
using Dorrilia.Office.ClientLibrary.Enums;
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.Office.ClientLibrary.Events;

namespace Dorrilia.Office.ClientLibrary.Interfaces
{
    public interface IPageSelectionViewModel
    {
        /// <summary>
        /// Occurs when [checked items changed] during moniking.
        /// </summary>
        event CheckItemsChangedEventHander CheckedItemsChanged;

        /// <summary>
        /// Occurs when there is a change to the filter that affects the select all functionality
        /// </summary>
        event Action<object> RefreshSelectAll;

        /// <summary>
        /// Gets or sets the filter items.
        /// </summary>
        /// <value>
        /// The filter items.
        /// </value>
        Dictionary<string, List<DimensionId>> FilterItems { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IPageSelectionViewModel"/> is filtered.
        /// </summary>
        /// <value>
        ///   <c>true</c> if filtered; otherwise, <c>false</c>.
        /// </value>
        bool FilterApplied { get; set; }

        /// <summary>
        /// Gets or sets the dimension permutations collection view.
        /// </summary>
        /// <value>
        /// The dimension permutations collection view.
        /// </value>
        ICollectionView DimensionPermutationsCollectionView { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [include future additions].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [include future additions]; otherwise, <c>false</c>.
        /// </value>
        bool IncludeFutureAdditions { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [show selected only].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show selected only]; otherwise, <c>false</c>.
        /// </value>
        bool ShowSelectedOnly { get; set; }

        /// <summary>
        /// Gets the command that toggles the selected items.
        /// </summary>
        /// <value>
        /// The toggle selected items command.
        /// </value>
        RelayCommand ToggleSelectedItemsCommand { get; }

        /// <summary>
        /// Gets or sets the dimension permutations.
        /// </summary>
        /// <value>
        /// The dimension permutations.
        /// </value>
        ObservableCollection<DimensionPermutation> DimensionPermutations { get; set; }

        /// <summary>
        /// Gets or sets the column headers.
        /// </summary>
        /// <value>
        /// The column headers.
        /// </value>
        ObservableCollection<string> ColumnHeaders { get; set; }

        /// <summary>
        /// Gets or sets the selected items.
        /// </summary>
        /// <value>
        /// The selected items.
        /// </value>
        IList SelectedItems { get; set; }

        /// <summary>
        /// Gets CheckedItems from the dimension permutations
        /// </summary>
        ObservableCollection<DimensionPermutation> CheckedItems { get; }

        /// <summary>
        /// Gets the size of a single page
        /// </summary>
        long SinglePageSize { get; }

        /// <summary>
        /// Gets the size of all selected pages
        /// </summary>
        long SelectedPagesSize { get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="IPageSelectionViewModel"/> is full selection.
        /// </summary>
        /// <value>
        ///   <c>true</c> if full selection; otherwise, <c>false</c>.
        /// </value>
        bool IsFullSelection { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IPageSelectionViewModel"/> is select all enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if is select all enabled; otherwise, <c>false</c>.
        /// </value>
        bool IsSelectAllEnabled { get; set; }

        /// <summary>
        /// This is the number of rows left visible by the current filter.
        /// </summary>
        int FilteredRowCount { get; }

        /// <summary>
        /// Uses sync page selection to set the checked items
        /// </summary>
        /// <param name="existingPages">The sync page selection</param>
        void SetSelection(List<long[]> existingPages);

        /// <summary>
        /// Returns selected pages for an operation
        /// </summary>
        /// <returns>A list containing a list of longs per page to be selected - null if none</returns>
        List<long[]> GetPageSelection();

        /// <summary>
        /// Sets the selecting state of all visible items
        /// </summary>
        /// <param name="isSelected">Set selected state to what value?</param>
        void SelectDimensionPermutations(bool isSelected);

        /// <summary>
        /// Determines the state of page selection UI for select all enablement
        /// </summary>
        /// <param name="listAction">Which of the add or remove actions triggered the check?</param>
        /// <param name="invalidate">Force an invalidation of the state</param>
        void ValidateSelection(ListActionTypes listAction = ListActionTypes.None, bool invalidate = false);

        /// <summary>
        /// Checks whether all visible page items are checked
        /// </summary>
        /// <param name="filtered">Should only filtered items be checked</param>
        /// <returns>A bool indicating the check state</returns>
        bool ValidateAllItemsChecked(bool filtered = false);

        /// <summary>
        /// Refresh the Dimension Permutations view
        /// </summary>
        void Refresh();

        /// <summary>
        /// Callback for select all command
        /// </summary>
        /// <param name="obj"></param>
        void OnRefreshSelectAll(object obj = null);

        /// <summary>
        /// Get all "selected" page names to display in panel
        /// </summary>
        /// <returns>A list of names of the selected pages</returns>
        List<string> GetSelectedPageNames();

        /// <summary>
        /// Get all "avaialable" page names to display in panel
        /// </summary>
        /// <returns>A list of Page names</returns>
        List<string> GetAvailablePages();

        /// <summary>
        /// Closes any resources that need closing
        /// </summary>
        void Close();

        /// <summary>
        /// Determines if an element should show depending on the state of selection
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        bool Filter(object o);

        /// <summary>
        /// Sorts the values by the measures listed in list of enums
        /// Ordered List of enums must have x consecutive items listed where x = (NumberOfListsOnRows & NumberOfListsOnCols combined)
        /// </summary>
        /// <param name="orderedValues">List of the enums to sort by</param>
        void SortValues(List<DimensionPermutation> orderedValues);
    }
}
