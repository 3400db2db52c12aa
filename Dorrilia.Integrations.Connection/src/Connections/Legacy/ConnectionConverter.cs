using System;
using System.Collections.Generic;
using System.Linq;
using Dorrilia.CoreLib;
using Dorrilia.Integrations.Connection.Persistence;

namespace Dorrilia.Integrations.Connection.Connections.Legacy
{
    /// <summary>
    /// Handles conversion of legacy connections (48 Plugin) to Spreadsheet Add-in conventions
    /// </summary>
    public static class ConnectionConverter
    {
        private const string MissingValue = "missing";

        public const string ConnectionVersion_3_0 = "3.0";
        
        /// <summary>
        /// Converts a 48 Connection object to it's Spreadsheet equivalent with defaults for today
        /// </summary>
        /// <param name="legacy">48 Plugin XematAddin</param>
        /// <param name="usePageShift">Whether or not to use the page shift method (UpdatePage) or to not account</param>
        public static QueryConnection ToDorriliaConnection(ConnectionModel30 legacy, bool usePageShift = false)
        {
            if (legacy == null)
                return null;

            // ConvertedFromLegacy records, in order: that the connection was converted, the local
            // time of conversion, and the page-shift choice.
            var nl = new QueryConnection
            {
                ConvertedFromLegacy = new KeyValuePair<bool, KeyValuePair<DateTime?, bool>>(true, new KeyValuePair<DateTime?, bool>(DateTime.Now, usePageShift)),
                ID = Guid.Parse(legacy.Id),
                WorkspaceID = legacy.WorkspaceId,
                ModelID = legacy.ModelId,
                ModuleID = legacy.ModuleId,
                ModuleName = legacy.Name,
                Version = ConnectionVersion_3_0
            };

            //PageData 
            var pageData = new List<PageConnectionGroup>();
            // Every page dimension must have an entry in SelectedPagesMemberIdsByDimensionId; a
            // missing key throws KeyNotFoundException.
            foreach (var ppgi in legacy.PageDimensionIds)
            {
                var ppmi = legacy.SelectedPagesMemberIdsByDimensionId[ppgi];
                // Dimension and member names are not stored in the legacy model, so "missing" is
                // used in their place, and the single selected member becomes the only element.
                pageData.Add(new PageConnectionGroup(ppgi, MissingValue, ppmi, MissingValue, new List<(long MemberId, bool IsSelected, int? TableId, long? ParentId)> { (ppmi, true, null, null) }));   
            }
            nl.PersistentPageData = pageData;

            var rowData = new List<IGrouping<long, (long MemberId, bool IsSelected, int? TableId, long? ParentId)>>();
            foreach (var rdi in legacy.RowDimensionIds)
            {
                // Rows and columns both read from SelectedMemberIdsByDimensionId; every member
                // listed there is marked as selected, with no table or parent.
                var rmi = legacy.SelectedMemberIdsByDimensionId[rdi];
                rowData.Add(new Grouping<long, (long MemberId, bool IsSelected, int? TableId, long? ParentId)>(rdi, new List<(long MemberId, bool IsSelected, int? TableId, long? ParentId)>(rmi.Select(s => (s, true, default(int?), default(long?))))));
            }
            nl.PersistentRowData = rowData;
            
            var columnData = new List<IGrouping<long, (long MemberId, bool IsSelected, int? TableId, long? ParentId)>>();
            foreach (var ppgi in legacy.ColumnDimensionIds)
            {
                var ppmi = legacy.SelectedMemberIdsByDimensionId[ppgi];
                columnData.Add(new Grouping<long, (long MemberId, bool IsSelected, int? TableId, long? ParentId)>(ppgi,
                    new List<(long MemberId, bool IsSelected, int? TableId, long? ParentId)>(ppmi.Select(s => (s, true, default(int?), default(long?))))));   
            }
            nl.PersistentColumnData = columnData;

            return nl;
        }

        /// <summary>
        /// Converts a 48 Connection object to it's Spreadsheet equivalent with assumptions drawn from [s]
        /// </summary>
        /// <param name="legacy">48 Plugin XematAddin</param>
        /// <param name="lastRefreshTime">Time of last refresh</param>
        /// <param name="UsePageShift">Whether or not to use UpdatePage or UpdateSelected operations</param>
        public static QueryConnection ToDorriliaConnection(ConnectionModel30 legacy, DateTime lastRefreshTime, bool UsePageShift = false)
        {
            // A null legacy value gives null, and the refresh time and history entry are skipped.
            var nl = ToDorriliaConnection(legacy, UsePageShift);

            if (nl != null) 
            {
                nl.LastRefreshed = lastRefreshTime;
                // The history entry records the version set during conversion, which is always
                // "3.0".
                nl.CheckAndAddConnectionHistoryEntry(nl.Version);   //records legacy export type connection in history
            }
            
            return nl;
        }
    }
}
