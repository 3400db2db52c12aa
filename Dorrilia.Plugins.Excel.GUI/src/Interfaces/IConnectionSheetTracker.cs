/*
 * Maps connections to sheets in both directions, by connection Guid and by long sheet id, keeps
 * sheet metadata alongside, and exposes a view model for display. Most Try methods return a bool
 * and give the result through an out parameter.
 */
using System;
using System.Collections.Generic;
using Dorrilia.Integrations.Connection;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Plugins.Excel.GUI.ViewModels;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IConnectionSheetTracker : IConnectionTracker, IAvailableSheetsTracker
    {
        ConnectionSheetTrackerViewModel ConnectionSheetTrackerViewModel { get; }
        void Clear();
        DorriliaConnection GetConnection(Guid connectionId);
        DorriliaConnection GetConnection(long sheetId);
        bool TryGetConnection(long sheetId, out DorriliaConnection connection);
        bool TryGetSheetMetaData(Guid connectionId, out ISheetMetadata sheetMetaData);
        bool TryGetSheetId(Guid connectionId, out long sheetID);
        /// <summary>
        /// Despite the Try prefix, it returns a list rather than a bool.
        /// </summary>
        List<ISheetMetadata> TryGetAllSheetMetaData();
        /// <summary>
        /// The parameter named sheetId is an ISheetMetadata, not an id.
        /// </summary>
        bool TryAdd(ISheetMetadata sheetId, DorriliaConnection connection);
        void AddOrUpdate(ISheetMetadata sheetId, DorriliaConnection connection);
        void AddOrUpdateInSheets(DorriliaConnection connection);
        bool TryRemoveConnectionFromSheet(IConnection connection);
    }
}
