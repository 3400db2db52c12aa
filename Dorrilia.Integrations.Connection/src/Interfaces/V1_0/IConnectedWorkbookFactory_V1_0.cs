/*
 * Maps between the general connected workbook and its V1_0 model; building the general form back
 * also needs the already built worksheets and the workbook name.
 */
#region Using Directives

using System.Collections.Generic;

using Dorrilia.Integrations.Connection.Models.V1_0;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces.V1_0
{
    internal interface IConnectedWorkbookFactory_V1_0
    {
        ConnectedWorkbook_V1_0 Create(IConnectedWorkbook inputObject);

        IConnectedWorkbook Create(
            ConnectedWorkbook_V1_0 connectedWorkbook, IEnumerable<IConnectedWorksheet> connectedWorksheets, string workbookName);
    }
}
