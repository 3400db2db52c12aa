/*
 * Contract for tracking which worksheet each connection belongs to. Connections are keyed by a
 * long sheet id and can be found by connection Guid or by sheet id, with each sheet's metadata
 * also reachable from the connection Guid. The add methods take sheet metadata in the parameter
 * named sheetId. The contract also exposes a view model over the tracked sheets.
 */
using Dorrilia.Plugins.Business.Connections;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using System;
using System.Collections.Generic;
namespace Dorrilia.Plugins.Excel.GUI.Models
{
    public interface IConnectionSheetTracker
    {
        IReadOnlyDictionary<long, DorriliaConnection> Connections { get; }

        void Clear();

        DorriliaConnection GetConnection(Guid connectionId);

        DorriliaConnection GetConnection(long sheetId);

        bool TryGetSheetMetaData(Guid connectionId, out ISheetMetaData sheetMetaData);

        bool TryGetSheetId(Guid connectionId, out long sheetID);

        /// <summary>
        /// Despite the Try prefix, this returns the list directly rather than a success flag.
        /// </summary>
        List<ISheetMetaData> TryGetAllSheetMetaData();

        bool TryAdd(ISheetMetaData sheetId, DorriliaConnection connection);

        void AddOrUpdate(ISheetMetaData sheetId, DorriliaConnection connection);

        /// <summary>
        /// Adds or Updates this connection in the connections sheet and related collections.
        /// </summary>
        /// <param name="connection">The connection to update and re-bind.</param>
        void AddOrUpdateInSheets(DorriliaConnection connection);

        bool TryRemoveConnectionFromSheet(DorriliaConnection connection);
        ConnectionSheetTrackerViewModel ConnectionSheetTrackerViewModel { get; }
    }
}
