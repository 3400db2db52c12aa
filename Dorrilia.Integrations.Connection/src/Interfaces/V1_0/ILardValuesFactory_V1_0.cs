/*
 * Maps between the V1_0 LardValues model and writable values whose items each pair a cell-type
 * byte with an object value.
 */
#region Using Directives

using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Integrations.Connection.Models.V1_0;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces.V1_0
{
    public interface ILardValuesFactory_V1_0
    {
        IWritableValues<(byte cellType, object value)> Create(LardValues_V1_0 dorriliaConnectionData);

        LardValues_V1_0 Create(IWritableValues<(byte cellType, object value)> dorriliaConnectionData);
    }
}
