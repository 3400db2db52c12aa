/*
 * Carries a connected workbook that should be initialised, fixed at construction for the
 * subscribers that handle it.
 */
using Dorrilia.Integrations.Connection.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class InitialiseWorkbookMessage
    {
        public InitialiseWorkbookMessage(IConnectedWorkbook connectedWorkbook)
        {
            ConnectedWorkbook = connectedWorkbook;
        }

        public IConnectedWorkbook ConnectedWorkbook { get; }
    }
}
