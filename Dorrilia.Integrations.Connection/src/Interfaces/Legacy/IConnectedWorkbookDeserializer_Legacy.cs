using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Connection.Models.Legacy;

namespace Dorrilia.Integrations.Connection.Interfaces.Legacy
{
    /// <summary>
    /// Reads the pre-1.0 workbook properties (settings and sheet groupings) by workbook name.
    /// </summary>
    internal interface IConnectedWorkbookDeserializer_Legacy : IDeserializerProxyAsync<ConnectedWorkbook_Legacy>
    {
    }
}
