/*
 * Converts a legacy connected workbook into the V1.0 shape and hands the result to the V1.0
 * serializer under the given workbook name. Only group ids, their sync flags and five workbook
 * settings are carried across.
 */
using System.Collections.Generic;
using Dorrilia.Integrations.Connection.Interfaces.V1_0;
using Dorrilia.Integrations.Connection.Models.Legacy;
using Dorrilia.Integrations.Connection.Models.V1_0;
using WorkbookSettings = Dorrilia.Integrations.Connection.Models.V1_0.WorkbookSettings_V1_0;
using MultiSheetGrouping = Dorrilia.Integrations.Connection.Models.V1_0.MultiSheetGrouping_V1_0;

namespace Dorrilia.Integrations.Connection.Classes.V1_0
{
    internal class ConnectedWorkbookUpgrader_V1_0 : IConnectedWorkbookUpgrader_V1_0
    {
        private readonly IConnectedWorkbookSerializer_V1_0 _connectedWorkbookSerializer;

        public ConnectedWorkbookUpgrader_V1_0(IConnectedWorkbookSerializer_V1_0 connectedWorkbookSerializer)
        {
            _connectedWorkbookSerializer = connectedWorkbookSerializer;
        }

        /// <summary>
        /// tCurrent is always a new V1.0 workbook, even when false is returned for a null previous,
        /// so callers get an empty object rather than null.
        /// </summary>
        public bool TryUpgrade(ConnectedWorkbook_Legacy previous, string workbookName, out ConnectedWorkbook_V1_0 tCurrent)
        {
            tCurrent = new ConnectedWorkbook_V1_0();
            if (previous == null)
            {
                return false;
            }

            // A null legacy group list is skipped, which leaves GroupedConnections as the new
            // object initialised it; an empty legacy list gives an empty list.
            if (previous.GroupedConnections != null)
            {
                var groupedConnections = new List<MultiSheetGrouping>();
                foreach (var grouping in previous.GroupedConnections)
                {
                    groupedConnections.Add(new MultiSheetGrouping()
                    {
                        Id = grouping.Id,
                        IsSync = grouping.IsSync
                    });
                }
                tCurrent.GroupedConnections = groupedConnections;
            }

            // previous.WorkbookSettings is read without a null check, so a legacy workbook with no
            // settings throws NullReferenceException here.
            tCurrent.WorkbookSettings = new WorkbookSettings()
            {
                PreserveExcelFormatting = previous.WorkbookSettings.PreserveExcelFormatting,
                PreserveExcelFormulas = previous.WorkbookSettings.PreserveExcelFormulas,
                ApplyDorriliaStyling = previous.WorkbookSettings.ApplyDorriliaStyling,
                DisplayConnectionDetails = previous.WorkbookSettings.DisplayConnectionDetails,
                InsertNewMembersOnRefresh = previous.WorkbookSettings.InsertNewMembersOnRefresh
            };
            // The value returned by SerializeAsync is not observed, so true only means the call
            // was made.
            _connectedWorkbookSerializer.SerializeAsync(tCurrent, workbookName);
            return true;
        }
    }
}
