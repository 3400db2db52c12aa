/*
 * Internal reader that asynchronously loads the legacy worksheet model for a sheet id into a
 * ResultWrapper; that model is what the V1_0 worksheet upgrader takes.
 */
#region Using Directives

using System.Threading.Tasks;

using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Connection.Models.Legacy;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces.Legacy
{
    internal interface IConnectedWorksheetDeserializer_Legacy
    {
        Task<ResultWrapper<ConnectedWorksheet_Legacy>> TryDeserializeAsync(long sheetId);
    }
}
