/*
 * Caches connected worksheets by their long Id and persists changes to them through the worksheet
 * serializer. Sheets arrive in batches through AddConnectedWorksheetsMessage, which the workbook
 * repository publishes when a workbook is connected. A lookup miss creates and caches a dummy
 * worksheet, so each save method always finds a worksheet to update, sets one property on it and
 * starts serialization under its Id.
 */
using System;
using System.Collections.Generic;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using DynamicData;
using Dorrilia.Spreadsheet.Cell;

namespace Dorrilia.Plugins.Excel.GUI.Repositories
{
    /// <inheritdoc cref="IConnectedWorksheetRepository"/>
    public class ConnectedWorksheetRepository : IConnectedWorksheetRepository
    {
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly ICurrentConnectedWorksheetSerializerProxy _currentWorksheetSerializer;
        private readonly ICurrentConnectedWorksheetFactoryProxy _currentConnectedWorksheetFactoryProxy;
        /// <summary>
        /// Keyed by Id; AddOrUpdate replaces any cached worksheet with the same Id.
        /// </summary>
        internal readonly SourceCache<IConnectedWorksheet, long> ConnectedWorksheetsSourceCache = new SourceCache<IConnectedWorksheet, long>(w => w.Id);
        private readonly object _cacheLock = new object();

        public ConnectedWorksheetRepository(IReactiveMessageQueue messageQueue,
            ICurrentConnectedWorksheetSerializerProxy currentWorksheetSerializer,
            ICurrentConnectedWorksheetFactoryProxy currentConnectedWorksheetFactoryProxy)
        {
            _messageQueue = messageQueue;
            _currentWorksheetSerializer = currentWorksheetSerializer;
            _currentConnectedWorksheetFactoryProxy = currentConnectedWorksheetFactoryProxy;
            // A whole batch of sheets is added in one Edit call.
            _messageQueue.MessageStream<AddConnectedWorksheetsMessage>().Subscribe(m => ConnectedWorksheetsSourceCache.Edit(o => o.AddOrUpdate(m.ConnectedWorksheets)));
        }

        /// <summary>
        /// Uses the same double-checked pattern as the workbook repository: the lookup outside the
        /// lock serves hits without locking, and the repeat inside it stops two concurrent misses
        /// from creating two dummies. It always returns true.
        /// </summary>
        public bool TryGetConnectedWorksheet(long id, out IConnectedWorksheet connectedWorksheet)
        {
            var existingConnected = this.ConnectedWorksheetsSourceCache.Lookup(id);
            if (existingConnected.HasValue)
            {
                connectedWorksheet = existingConnected.Value;
                return true;
            }

            //Using lock here to check the cache one more time and create a dummy worksheet only once
            lock (_cacheLock)
            {
                existingConnected = this.ConnectedWorksheetsSourceCache.Lookup(id);
                if (existingConnected.HasValue)
                {
                    connectedWorksheet = existingConnected.Value;
                    return true;
                }

                var dummyConnectedWorksheet = _currentConnectedWorksheetFactoryProxy.CreateDummy(id);
                ConnectedWorksheetsSourceCache.Edit(o => o.AddOrUpdate(dummyConnectedWorksheet));

                connectedWorksheet = dummyConnectedWorksheet;
                return true;
            }
        }

        public void SaveWorksheetConnectionData(long worksheetId, IConnection connectionData)
        {
            // The check always passes because TryGetConnectedWorksheet returns true, so an unknown
            // id gets a dummy worksheet that is then saved.
            if (TryGetConnectedWorksheet(worksheetId, out var connectedWorksheet))
            {
                // Replaces any existing connections with a one-element list, so the worksheet
                // keeps only this connection.
                connectedWorksheet.Connections = new List<IConnection> {connectionData};
                _currentWorksheetSerializer.SerializeAsync(connectedWorksheet, connectedWorksheet.Id);
            }
        }

        public void SaveWorksheetMetadata(long worksheetId, ISheetMetadata sheetMetadata)
        {
            if (TryGetConnectedWorksheet(worksheetId, out var connectedWorksheet))
            {
                connectedWorksheet.SheetMetaData = sheetMetadata;
                _currentWorksheetSerializer.SerializeAsync(connectedWorksheet, connectedWorksheet.Id);
            }
        }

        public void SaveWorksheetConnectionLardData(long worksheetId, System.Guid connectionId, IWritableValues<(byte dataType, object value)> connectionData)
        {
            if (TryGetConnectedWorksheet(worksheetId, out var connectedWorksheet))
            {
                // The LardValues dictionary is replaced, not merged, so after this call it holds
                // only the entry for connectionId.
                connectedWorksheet.LardValues = new Dictionary<System.Guid, IWritableValues<(byte Type, object Value)>> { { connectionId, connectionData } };
                _currentWorksheetSerializer.SerializeAsync(connectedWorksheet, connectedWorksheet.Id);
            }
        }

        public void DisconnectWorksheet(IConnectedWorksheet connectedWorksheet)
        {
            // Only asks the serializer to remove stored properties; the worksheet stays in the
            // cache, and the returned task is not awaited.
            _currentWorksheetSerializer.TryRemoveAllPropertiesAsync(connectedWorksheet);
        }
    }
}
