/*
 * Converts a deserialized legacy connection record into a QueryConnection stamped with version
 * 3.0. The first overload copies the identity fields and turns the page, row and column dimension
 * lists into persistent selection structures, marking every selected member as included. The
 * second overload calls the first, then sets the refresh time and adds a history entry. Both
 * overloads return null for a null input.
 */
using Dorrilia.CoreLib;
using Dorrilia.Plugins.Business.Connections;
using Dorrilia.Plugins.Business.Persistence;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.Plugins.Business.LegacyConnection
{
    public static class ConnectionConverter
    {
        /// <summary>
        /// Used for both text arguments of every page group built below.
        /// </summary>
        private const string MissingValue = "missing";
        public const string ConnectionVersion_3_0 = "3.0";

        /// <summary>
        /// ConvertedFromLegacy records true, the current local time and the usePageShift flag.
        /// Guid.Parse throws if legacy.Id is not a valid GUID, and each of the three dimension
        /// lists must be non-null.
        /// </summary>
        public static QueryConnection ToDorriliaConnection(ConnectionModel30 legacy, bool usePageShift = false)
        {
            if(legacy == null)
            {
                return null;
            }

            var ana = new QueryConnection()
            {
                ConvertedFromLegacy = new KeyValuePair<bool, KeyValuePair<DateTime?, bool>>(true, new KeyValuePair<DateTime?, bool>(DateTime.Now, usePageShift)),
                ID = Guid.Parse(legacy.Id),
                WorkspaceID = legacy.WorkspaceId,
                ModelID = legacy.ModelId,
                ModuleID = legacy.ModuleId,
                ModuleName = legacy.Name,
                Version = ConnectionVersion_3_0
            };

            // Pages
            var pageConnection = new List<PageConnectionGroup>();
            foreach (var dimensionid in legacy.PageDimensionIds)
            {
                // The indexer throws if a page dimension has no entry in the page dictionary. Each
                // page group holds exactly one included member: dimension 7 with selected member
                // 42 gives the single tuple (42, true, null, null).
                var selectedPage = legacy.SelectedPagesMemberIdsByDimensionId[dimensionid];
                pageConnection.Add(new PageConnectionGroup(dimensionid, MissingValue, selectedPage, MissingValue, new List<(long dimensionItemId, bool isIncluded, int? indexInAnaObject, long? splitCalculationId)> { (selectedPage, true, null, null) }));
            }
            ana.PersistentPageData = pageConnection;

            // Rows
            var rowGrouping = new List<IGrouping<long, (long dimensionItemId, bool isIncluded, int? indexInAnaObject, long? splitCalculationId)>>();
            foreach (var dimensionid in legacy.RowDimensionIds)
            {
                var selectedRows = legacy.SelectedMemberIdsByDimensionId[dimensionid];
                // Builds one group per row dimension, keyed by its ID. For example, dimension 5
                // with members [10, 11] yields (10, true, null, null) and (11, true, null, null),
                // with no index and no split calculation ID.
                rowGrouping.Add(new Grouping<long, (long dimensionItemId, bool isIncluded, int? indexInAnaObject, long? splitCalculationId)>(dimensionid, new List<(long dimensionItemId, bool isIncluded, int? indexInAnaObject, long? splitCalculationId)>(selectedRows.Select(s => (s, true, (int?)null, (long?)null)))));
            }
            ana.PersistentRowData = rowGrouping;

            // Columns
            var colGrouping = new List<IGrouping<long, (long dimensionItemId, bool isIncluded, int? indexInAnaObject, long? splitCalculationId)>>();
            foreach (var dimensionid in legacy.ColumnDimensionIds)
            {
                // Columns read the same member dictionary as rows, so a dimension listed in both
                // gets the same members in each.
                var selectedRows = legacy.SelectedMemberIdsByDimensionId[dimensionid];
                colGrouping.Add(new Grouping<long, (long dimensionItemId, bool isIncluded, int? indexInAnaObject, long? splitCalculationId)>(dimensionid, new List<(long dimensionItemId, bool isIncluded, int? indexInAnaObject, long? splitCalculationId)>(selectedRows.Select(s => (s, true, (int?)null, (long?)null)))));
            }
            ana.PersistentColumnData = colGrouping;
            return ana;

        }
        /// <summary>
        /// Runs the base conversion, then sets LastRefreshed and records a history entry for
        /// version 3.0. Both steps are skipped when the input is null.
        /// </summary>
        public static QueryConnection ToDorriliaConnection(ConnectionModel30 legacy, DateTime lastRefreshTime, bool UsePageShift = false)
        {
            var ana = ToDorriliaConnection(legacy, UsePageShift);
            if (ana != null)
            {
                ana.LastRefreshed = lastRefreshTime;
                ana.CheckAndAddConnectionHistoryEntry(ana.Version);
            }
            return ana;
        }
    }
}
