/*
 * Carries one connected workbook, set once in the constructor, as a read-only message for
 * subscribers to add.
 */
using Dorrilia.Integrations.Connection.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class AddConnectedWorkbookMessage
    {
        public AddConnectedWorkbookMessage(IConnectedWorkbook connectedWorkbook)
        {
            ConnectedWorkbook = connectedWorkbook;
        }

        public IConnectedWorkbook ConnectedWorkbook { get; }
    }
}
