/*
 * Turns a legacy connected worksheet into the V1_0 form and writes it back to the sheet through
 * the V1_0 serializer. The single legacy connection is copied field by field; metadata is taken
 * from the legacy sheet or given defaults; LARD values are keyed by the connection id. TryUpgrade
 * returns false only when there is no legacy object, and true otherwise.
 */
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Integrations.Connection.Interfaces.V1_0;
using Dorrilia.Integrations.Connection.Models.Legacy;
using Dorrilia.Integrations.Connection.Models.V1_0;
using System.Collections.Generic;
using System.Drawing;

namespace Dorrilia.Integrations.Connection.Classes.V1_0
{
    internal class ConnectedWorksheetUpgrader_V1_0 :
        IConnectedWorksheetUpgrader_V1_0
    {
        /// <summary>
        /// Used only to write the upgraded worksheet back to the sheet.
        /// </summary>
        private readonly IConnectedWorksheetSerializer_V1_0
            _worksheetSerializer;

        public ConnectedWorksheetUpgrader_V1_0(
            IConnectedWorksheetSerializer_V1_0 worksheetSerializer)
        {
            _worksheetSerializer = worksheetSerializer;
        }

        /// <summary>
        /// tCurrent is assigned before the null check, so on a false return the caller gets an
        /// empty ConnectedWorksheet_V1_0, not null.
        /// </summary>
        public bool TryUpgrade(
            ConnectedWorksheet_Legacy previous,
            long sheetId,
            out ConnectedWorksheet_V1_0 tCurrent)
        {
            tCurrent = new ConnectedWorksheet_V1_0();

            if (previous == null)
            {
                return false;
            }

            // A legacy sheet holds exactly one connection, so it becomes a one-element list.
            // DorriliaConnectionData is dereferenced without a check, so legacy data without it
            // throws.
            tCurrent.DorriliaConnectionData =
                new List<DorriliaConnectionData_V1_0>()
                {
                    new DorriliaConnectionData_V1_0()
                    {
                        // Legacy ID-style names map onto V1_0 Id-style names. A V1_0 property with
                        // no line here keeps its default value after the upgrade.
                        ViewVersion =
                            previous.DorriliaConnectionData.ViewVersion,
                        ColumnVersion =
                            previous.DorriliaConnectionData.ColumnVersion,
                        RowVersion =
                            previous.DorriliaConnectionData.RowVersion,
                        PageVersion =
                            previous.DorriliaConnectionData.PageVersion,
                        JustRemapped =
                            previous.DorriliaConnectionData.JustRemapped,
                        Id = previous.DorriliaConnectionData.ID,
                        QUATAVIOHash =
                            previous.DorriliaConnectionData.QUATAVIOHash,
                        LastRefreshed =
                            previous.DorriliaConnectionData.LastRefreshed,
                        WorkspaceId =
                            previous.DorriliaConnectionData.WorkspaceID,
                        WorkSpaceName =
                            previous.DorriliaConnectionData.WorkSpaceName,
                        ModelId = previous.DorriliaConnectionData.ModelID,
                        ModelName =
                            previous.DorriliaConnectionData.ModelName,
                        ModuleId = previous.DorriliaConnectionData.ModuleID,
                        ModuleName =
                            previous.DorriliaConnectionData.ModuleName,
                        ViewId = previous.DorriliaConnectionData.ViewID,
                        ViewName = previous.DorriliaConnectionData.ViewName,
                        Version =
                            previous.DorriliaConnectionData.Version,
                        PersistentRowData =
                            previous.DorriliaConnectionData.PersistentRowData,
                        PersistentColumnData =
                            previous.DorriliaConnectionData
                                .PersistentColumnData,
                        PersistentPageData =
                            previous.DorriliaConnectionData.PersistentPageData,
                        ConvertedFromLegacy =
                            previous.DorriliaConnectionData.ConvertedFromLegacy,
                        ConnectionHistory =
                            previous.DorriliaConnectionData.ConnectionHistory,
                        IsWritable =
                            previous.DorriliaConnectionData.IsWritable,
                        GroupId = previous.DorriliaConnectionData.GroupId,
                        IsMultiSheet =
                            previous.DorriliaConnectionData.IsMultiSheet,
                        IsGroupSynchronized =
                            previous.DorriliaConnectionData.IsGroupSynchronized,
                    }
                };

            // Without legacy metadata the tab colour is Color.Transparent and the prefix is the
            // module name; for example, a legacy sheet with module name "Revenue" and no metadata
            // gets prefix "Revenue".
            tCurrent.Metadata = previous.Metadata != null ?
                new SheetMetadata_V1_0()
                {
                    Color = previous.Metadata.SheetTabColor,
                    SheetTabPrefix = previous.Metadata.SheetTabPrefix
                }
                : new SheetMetadata_V1_0()
                {
                    Color = Color.Transparent,
                    SheetTabPrefix = previous.DorriliaConnectionData.ModuleName
                };

            // The one LARD entry is keyed by the legacy connection ID, the same value given to the
            // new connection's Id, so a lookup by that connection id finds it. With no legacy LARD
            // values the dictionary is null, and SerializeAsync then skips that property.
            tCurrent.LardValues =
                previous.LardValues != null
                ? new Dictionary<System.Guid, LardValues_V1_0>()
                {
                    {
                        previous.DorriliaConnectionData.ID,
                        new LardValues_V1_0(previous.LardValues.Data)
                    }
                } : null;

            // The task from SerializeAsync is not awaited, so the method returns before the
            // properties are stored, and the write's bool result is not part of the value
            // returned.
            _worksheetSerializer.SerializeAsync(tCurrent, sheetId);

            return true;
        }
    }
}
