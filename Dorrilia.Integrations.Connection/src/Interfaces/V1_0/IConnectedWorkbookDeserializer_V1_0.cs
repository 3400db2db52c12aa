/*
 * Names the async deserializer proxy for ConnectedWorkbook_V1_0, the V1_0 workbook model; it adds
 * no members.
 */
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Connection.Models.V1_0;

namespace Dorrilia.Integrations.Connection.Interfaces.V1_0
{
    internal interface IConnectedWorkbookDeserializer_V1_0 : IDeserializerProxyAsync<ConnectedWorkbook_V1_0>
    {
    }
}
