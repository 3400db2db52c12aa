using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.WPF.UI.Commands;
using System.Collections.Generic;
using System.Windows.Data;

namespace Dorrilia.Office.ClientLibrary.Interfaces
{
    /// <summary>
    /// Interface containing standard filter model layout
    /// </summary>
    public interface IFilterViewModel
    {
        /// <summary>
        /// Command to clear the filter
        /// </summary>
        RelayCommand ClearFilterCommand { get; set; }

        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        List<DimensionId> Items { get; set; }

        /// <summary>
        /// Gets or sets the list collection view.
        /// </summary>
        /// <value>
        /// The list collection view.
        /// </value>
        ListCollectionView ItemsListCollectionView { get; set; }

        /// <summary>
        /// Gets the selected items.
        /// </summary>
        /// <value>
        /// The selected items.
        /// </value>
        List<DimensionId> SelectedItems { get; }

        /// <summary>
        /// Is Applying a filter or not
        /// </summary>
        bool FilterApplied { get; }
    }
}
