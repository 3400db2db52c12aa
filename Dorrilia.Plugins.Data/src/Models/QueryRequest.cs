/*
 * Carries a query's page selections and its row and column groupings as plain long IDs, reducing
 * dimension metadata to member IDs.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.Plugins.Data.Models
{
    public class QueryRequest
    {
        public QueryRequest()
        { }

        public QueryRequest(
          IEnumerable<KeyValuePair<long, IDimensionMetaData>> pages, IEnumerable<IGrouping<long, IDimensionMetaData>> rows, IEnumerable<IGrouping<long, IDimensionMetaData>> columns)
        {
            // Each page keeps its key and swaps its metadata for the member ID, e.g. key 4 with a
            // member whose ID is 12 gives (4, 12).
            Pages = pages.Select(page => new KeyValuePair<long, long>(page.Key, page.Value.ID)).ToArray();
            // Rows and columns keep their group keys, but each member becomes its ID, e.g. group 3
            // of members 7 and 9 gives 3 → {7, 9}.
            Rows = rows.Select(row => new Dorrilia.CoreLib.Grouping<long, long>(row.Key, row.Select(x => x.ID))).ToArray();
            Columns = columns.Select(col => new Dorrilia.CoreLib.Grouping<long, long>(col.Key, col.Select(x => x.ID))).ToArray();
        }

        public IEnumerable<IGrouping<long, long>> Rows { get; set; }
        public IEnumerable<IGrouping<long, long>> Columns { get; set; }
        public IEnumerable<KeyValuePair<long, long>> Pages { get; set; }
    }
}
