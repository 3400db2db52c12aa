/*
 * Try-pattern conversion of a legacy worksheet model to V1_0 for a given sheet id, with a nullable
 * out result.
 */
#region Using Directives

using Dorrilia.Integrations.Connection.Models.Legacy;
using Dorrilia.Integrations.Connection.Models.V1_0;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces.V1_0
{
    internal interface IConnectedWorksheetUpgrader_V1_0
    {
        bool TryUpgrade(ConnectedWorksheet_Legacy previous, long sheetId, out ConnectedWorksheet_V1_0? tCurrent);
    }
}
