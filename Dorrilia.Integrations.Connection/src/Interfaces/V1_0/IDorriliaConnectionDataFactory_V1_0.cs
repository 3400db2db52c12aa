/*
 * Maps connection data between its V1_0 model and IConnection; rebuilding an IConnection takes the
 * sheet id as a separate argument.
 */
#region Using Directives

using Dorrilia.Integrations.Connection.Models.V1_0;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces.V1_0
{
    internal interface IDorriliaConnectionDataFactory_V1_0
    {
        IConnection Create(DorriliaConnectionData_V1_0 dorriliaConnectionData, long sheetId);

        DorriliaConnectionData_V1_0 Create(IConnection dorriliaConnectionData);
    }
}
