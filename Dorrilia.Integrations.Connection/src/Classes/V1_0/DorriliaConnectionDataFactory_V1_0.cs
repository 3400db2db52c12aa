/*
 * Maps between the V1.0 stored form of connection data and the in-memory connection objects, in
 * both directions. Going to a connection, a non-null ViewName selects a view connection, which
 * also carries the view, column, row and page version fields. Otherwise a query connection is
 * built without those four fields. Going back, the runtime type of the connection decides which
 * fields are copied. The sheet id is not written back; the caller supplies it again on the way in.
 */
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Integrations.Connection.Interfaces.V1_0;
using Dorrilia.Integrations.Connection.Models.V1_0;
using MultiViewConnection_V1_0 = Dorrilia.Integrations.Connection.ViewConnection;
using QueryConnection_1_0 = Dorrilia.Integrations.Connection.QueryConnection;

namespace Dorrilia.Integrations.Connection.Classes.V1_0
{
    internal class DorriliaConnectionDataFactory_V1_0 : IDorriliaConnectionDataFactory_V1_0
    {
        /// <summary>
        /// sheetId comes from the caller, not from the stored data, and is set on whichever
        /// connection is built. dorriliaConnectionData must be non-null because its ViewName is
        /// read first.
        /// </summary>
        public IConnection Create(DorriliaConnectionData_V1_0 dorriliaConnectionData, long sheetId)
        {
            // Only null means no view, so an empty ViewName still produces a view connection. For
            // example, ViewName "" with ViewId set gives a MultiViewConnection_V1_0, while
            // ViewName null gives a QueryConnection_1_0 even if ViewId is set.
            if (dorriliaConnectionData.ViewName != null)
            {
                // MultiViewConnection_V1_0 is a using alias for ViewConnection. The stored record
                // names its fields Id, WorkspaceId, ModuleId and ViewId, while the connection uses
                // ID, WorkspaceID, ModuleID and ViewID.
                return new MultiViewConnection_V1_0
                {
                    ViewVersion = dorriliaConnectionData.ViewVersion,
                    ColumnVersion = dorriliaConnectionData.ColumnVersion,
                    RowVersion = dorriliaConnectionData.RowVersion,
                    PageVersion = dorriliaConnectionData.PageVersion,
                    JustRemapped = dorriliaConnectionData.JustRemapped,
                    ID = dorriliaConnectionData.Id,
                    QUATAVIOHash = dorriliaConnectionData.QUATAVIOHash,
                    LastRefreshed = dorriliaConnectionData.LastRefreshed,
                    WorkspaceID = dorriliaConnectionData.WorkspaceId,
                    WorkSpaceName = dorriliaConnectionData.WorkSpaceName,
                    ModelID = dorriliaConnectionData.ModelId,
                    ModelName = dorriliaConnectionData.ModelName,
                    ModuleID = dorriliaConnectionData.ModuleId,
                    ModuleName = dorriliaConnectionData.ModuleName,
                    ViewID = dorriliaConnectionData.ViewId,
                    ViewName = dorriliaConnectionData.ViewName,
                    Version = dorriliaConnectionData.Version,
                    PersistentRowData = dorriliaConnectionData.PersistentRowData,
                    PersistentColumnData = dorriliaConnectionData.PersistentColumnData,
                    PersistentPageData = dorriliaConnectionData.PersistentPageData,
                    ConvertedFromLegacy = dorriliaConnectionData.ConvertedFromLegacy,
                    ConnectionHistory = dorriliaConnectionData.ConnectionHistory,
                    IsWritable = dorriliaConnectionData.IsWritable,
                    GroupId = dorriliaConnectionData.GroupId,
                    IsMultiSheet = dorriliaConnectionData.IsMultiSheet,
                    IsGroupSynchronized = dorriliaConnectionData.IsGroupSynchronized,
                    SheetId = sheetId
                };
            }
            // A query connection gets every field the view branch sets except ViewVersion,
            // ColumnVersion, RowVersion and PageVersion. ViewName is still copied even though it
            // is always null on this path.
            return new QueryConnection_1_0
            {
                JustRemapped = dorriliaConnectionData.JustRemapped,
                ID = dorriliaConnectionData.Id,
                QUATAVIOHash = dorriliaConnectionData.QUATAVIOHash,
                LastRefreshed = dorriliaConnectionData.LastRefreshed,
                WorkspaceID = dorriliaConnectionData.WorkspaceId,
                WorkSpaceName = dorriliaConnectionData.WorkSpaceName,
                ModelID = dorriliaConnectionData.ModelId,
                ModelName = dorriliaConnectionData.ModelName,
                ModuleID = dorriliaConnectionData.ModuleId,
                ModuleName = dorriliaConnectionData.ModuleName,
                ViewID = dorriliaConnectionData.ViewId,
                ViewName = dorriliaConnectionData.ViewName,
                Version = dorriliaConnectionData.Version,
                PersistentRowData = dorriliaConnectionData.PersistentRowData,
                PersistentColumnData = dorriliaConnectionData.PersistentColumnData,
                PersistentPageData = dorriliaConnectionData.PersistentPageData,
                ConvertedFromLegacy = dorriliaConnectionData.ConvertedFromLegacy,
                ConnectionHistory = dorriliaConnectionData.ConnectionHistory,
                IsWritable = dorriliaConnectionData.IsWritable,
                GroupId = dorriliaConnectionData.GroupId,
                IsMultiSheet = dorriliaConnectionData.IsMultiSheet,
                IsGroupSynchronized = dorriliaConnectionData.IsGroupSynchronized,
                SheetId = sheetId
            };
        }

        /// <summary>
        /// Works the other way from the first Create: the runtime type of the connection decides
        /// which fields are copied into a new stored record. SheetId is not copied, so a round trip
        /// through both Create methods depends on the caller passing the sheet id again.
        /// </summary>
        public DorriliaConnectionData_V1_0 Create(IConnection dorriliaConnectionData)
        {
            // The view check comes first because only a view connection has the four version
            // fields; any other type falls through to the query mapping.
            if (dorriliaConnectionData is MultiViewConnection_V1_0 connection)
            {
                return new DorriliaConnectionData_V1_0
                {
                    ViewVersion = connection.ViewVersion,
                    ColumnVersion = connection.ColumnVersion,
                    RowVersion = connection.RowVersion,
                    PageVersion = connection.PageVersion,
                    JustRemapped = connection.JustRemapped,
                    Id = connection.ID,
                    QUATAVIOHash = connection.QUATAVIOHash,
                    LastRefreshed = connection.LastRefreshed,
                    WorkspaceId = connection.WorkspaceID,
                    WorkSpaceName = connection.WorkSpaceName,
                    ModelId = connection.ModelId,
                    ModelName = connection.ModelName,
                    ModuleId = connection.ModuleID,
                    ModuleName = connection.ModuleName,
                    ViewId = connection.ViewID,
                    ViewName = connection.ViewName,
                    Version = connection.Version,
                    PersistentRowData = connection.PersistentRowData,
                    PersistentColumnData = connection.PersistentColumnData,
                    PersistentPageData = connection.PersistentPageData,
                    ConvertedFromLegacy = connection.ConvertedFromLegacy,
                    ConnectionHistory = connection.ConnectionHistory,
                    IsWritable = connection.IsWritable,
                    GroupId = connection.GroupId,
                    IsMultiSheet = connection.IsMultiSheet,
                    IsGroupSynchronized = connection.IsGroupSynchronized
                };
            }

            // The as-cast yields null for a null input or for any IConnection that is neither a
            // view connection nor a query connection, and the first property read below then
            // throws NullReferenceException.
            var queryConnection = dorriliaConnectionData as QueryConnection_1_0;
            // The four version fields are not set here, so a stored record built from a query
            // connection keeps their default values.
            return new DorriliaConnectionData_V1_0
            {
                JustRemapped = queryConnection.JustRemapped,
                Id = queryConnection.ID,
                QUATAVIOHash = queryConnection.QUATAVIOHash,
                LastRefreshed = queryConnection.LastRefreshed,
                WorkspaceId = queryConnection.WorkspaceID,
                WorkSpaceName = queryConnection.WorkSpaceName,
                ModelId = queryConnection.ModelId,
                ModelName = queryConnection.ModelName,
                ModuleId = queryConnection.ModuleID,
                ModuleName = queryConnection.ModuleName,
                ViewId = queryConnection.ViewID,
                ViewName = queryConnection.ViewName,
                Version = queryConnection.Version,
                PersistentRowData = queryConnection.PersistentRowData,
                PersistentColumnData = queryConnection.PersistentColumnData,
                PersistentPageData = queryConnection.PersistentPageData,
                ConvertedFromLegacy = queryConnection.ConvertedFromLegacy,
                ConnectionHistory = queryConnection.ConnectionHistory,
                IsWritable = queryConnection.IsWritable,
                GroupId = queryConnection.GroupId,
                IsMultiSheet = queryConnection.IsMultiSheet,
                IsGroupSynchronized = queryConnection.IsGroupSynchronized
            };
        }
    }
}
