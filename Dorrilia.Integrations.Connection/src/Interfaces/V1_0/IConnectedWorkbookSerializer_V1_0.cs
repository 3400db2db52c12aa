/*
 * Names the async serializer proxy for ConnectedWorkbook_V1_0, the V1_0 workbook model; it adds no
 * members.
 */
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Connection.Models.V1_0;

namespace Dorrilia.Integrations.Connection.Interfaces.V1_0
{
    internal interface IConnectedWorkbookSerializer_V1_0 : ISerializerProxyAsync<ConnectedWorkbook_V1_0>
    {
    }
}
