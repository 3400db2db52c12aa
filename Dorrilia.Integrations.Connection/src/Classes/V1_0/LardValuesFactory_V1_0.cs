/*
 * Converts between the stored last-retrieved values record and the writable cell-value container
 * by passing the Data collection straight into each constructor. Both directions use the same
 * (byte, object) element type.
 */
using Dorrilia.Integrations.Connection.Interfaces.V1_0;
using Dorrilia.Integrations.Connection.Models.V1_0;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Excel.Cell;

namespace Dorrilia.Integrations.Connection.Classes.V1_0
{
    public class LardValuesFactory_V1_0 : ILardValuesFactory_V1_0
    {
        public IWritableValues<(byte, object)> Create(LardValues_V1_0 dorriliaConnectionData)
        {
            return new WritableValues<(byte, object)>(dorriliaConnectionData.Data);
        }

        public LardValues_V1_0 Create(IWritableValues<(byte, object)> dorriliaConnectionData)
        {
            return new LardValues_V1_0(dorriliaConnectionData.Data);
        }
    }
}
