/*
 * Carries connected worksheets to add. The sequence is stored as given, so a lazy query runs again
 * on each enumeration.
 */
using System.Collections.Generic;
using Dorrilia.Integrations.Connection.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class AddConnectedWorksheetsMessage
    {
        public AddConnectedWorksheetsMessage(IEnumerable<IConnectedWorksheet> connectedWorksheets)
        {
            ConnectedWorksheets = connectedWorksheets;
        }

        public IEnumerable<IConnectedWorksheet> ConnectedWorksheets { get; }
    }
}
