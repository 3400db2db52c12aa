/*
 * Saves and loads the V1_0 worksheet model by sheet id. Loading takes no sheet name, because
 * IConnectedWorksheetFactory_V1_0 receives the name when it rebuilds the worksheet, and removal
 * takes the general worksheet.
 */
#region Using Directives

using System.Threading.Tasks;

using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Connection.Models.V1_0;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces.V1_0
{
    internal interface IConnectedWorksheetSerializer_V1_0
    {
        Task<bool> SerializeAsync(ConnectedWorksheet_V1_0 inputObject, long sheetId);

        Task<ResultWrapper<ConnectedWorksheet_V1_0>> TryDeserializeAsync(long sheetId);

        Task<bool> TryRemoveAllPropertiesAsync(IConnectedWorksheet connectedWorksheet);
    }
}
