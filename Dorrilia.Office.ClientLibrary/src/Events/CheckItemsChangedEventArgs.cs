/*
 * Event data for CheckedItemsChanged: the checked dimension permutations and the resulting page
 * selection.
 */
using Dorrilia.Office.ClientLibrary.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace Dorrilia.Office.ClientLibrary.Events
{
    /// <summary>
    /// Event arguments for moniking
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public class CheckItemsChangedEventArgs : EventArgs
    {
        public ObservableCollection<DimensionPermutation> CheckedItems;
        /// <summary>
        /// One long array per page, the same shape GetPageSelection returns.
        /// </summary>
        public List<long[]> NewPageSelection;
    }
}
