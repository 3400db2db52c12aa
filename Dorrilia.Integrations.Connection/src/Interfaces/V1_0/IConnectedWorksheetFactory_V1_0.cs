/*
 * Maps a connected worksheet to its V1_0 model and back; rebuilding takes the sheet id and name
 * separately.
 */
#region Using Directives

using Dorrilia.Integrations.Connection.Models.V1_0;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces.V1_0
{
    internal interface IConnectedWorksheetFactory_V1_0
    {
        ConnectedWorksheet_V1_0 Create(IConnectedWorksheet inputObject);

        IConnectedWorksheet Create(ConnectedWorksheet_V1_0 connectedWorksheet, long sheetId ,string sheetName);
    }
}
