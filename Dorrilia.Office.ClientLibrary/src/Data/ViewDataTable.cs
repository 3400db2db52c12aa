/*
 * Carries a view's data together with its axis specifications, page selectors, time placement and
 * counts of shown and hidden rows, columns and headers. It is a property bag with no behaviour, so
 * nothing here checks that the counts agree with the DataTable or with the two value grids.
 * Keeping them consistent rests with whoever fills it.
 */
using System.Collections.Generic;
using System.Data;

namespace Dorrilia.Office.ClientLibrary.Data
{
    /// <summary>
    /// A view's data laid out as a table: column-header rows first, then one row per data row; each row list
    /// takes an id column ("RowLongEntityIds...") and a label column before the data columns.
    /// </summary>
    public class ViewDataTable
    {
        public int ConnectionId { get; set; }
        public DataTable DataTable { get; set; }
        public string ColumnAxisSpecification { get; set; }
        public string RowAxisSpecification { get; set; }
        public List<string> PageAxisSpecifications { get; set; }
        public Dictionary<long, string> ColumnLists { get; set; }
        public Dictionary<long, string> RowLists { get; set; }
        public List<ViewDataTablePages> PageSelectorListsInfo { get; set; }
        public int ColumnTimeIndex { get; set; }
        public int RowTimeIndex { get; set; }
        public List<long[]> HiddenDimensions { get; set; }
        public bool IsTimeOnColumn { get; set; }
        public bool IsTimeOnRow { get; set; }
        public bool IsTimeWithAgregates { get; set; }
        public bool IsTruncated { get; set; }
        public int NumberOfDataColumns { get; set; }
        public int NumberOfDataColumnsHidden { get; set; }
        public int NumberOfDataRows { get; set; }
        public int NumberOfDataRowsHidden { get; set; }
        public int NumberOfHiddenColumnHeaders { get; set; }
        public int NumberOfHiddenRowHeaders { get; set; }
        public int NumberOfListsOnColumns { get; set; }
        public int NumberOfListsOnRows { get; set; }
        public int NumberOfListsPageSelectors { get; set; }
        public string TimeGranularity { get; set; }
        /// <summary>
        /// Entries are nullable, so a cell with no numeric value is null, which is distinct from a
        /// stored 0.
        /// </summary>
        public double?[,] ViewDataValues { get; set; }
        public string[,] ViewFormatStrings { get; set; }
    }

    /// <summary>
    /// One page selector of the view: its list's id and name, and the element currently chosen in
    /// it.
    /// </summary>
    public class ViewDataTablePages
    {
        public string ListId { get; set; }
        public string ListName { get; set; }
        public long CurrentElementId { get; set; }
    }
}
