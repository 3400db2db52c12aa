using System;
using System.Threading;
using Dorrilia.Addins.Excel.Connection.States;
using Quatavio.Service.Client;
using Quatavio.Service.Client.ClientModel.Data;
using Ninject;

namespace Dorrilia.Addins.Excel.Import.Actions
{
    public static partial class ImportActions
    {
        /// <summary>
        /// Runs the connection's query on the server and waits for it; the result goes out as a
        /// QueryDataSuccessAction (the block middleware writes it into the sheet), a failure as the error actions.
        /// </summary>
        public static void QueryData(ConnectionModel connection, Query query, string sheetName, bool firstImport)
        {
            var store = Store.Instance;
            store.Dispatch(new QueryRequestAction());
            try
            {
                var token = store.GetState().Wizard.CancelApiCallsTokenSrc?.Token ?? CancellationToken.None;
                var response = Store.NinjectKernel.Get<IQuatavioServiceClient>()
                    .RunQuery(connection.WorkspaceId, connection.ModelId, connection.ModuleId, query, token);
                if (response.Status == ClientStatus.Success && response.Item?.Status?.Code == QueryCode.Success)
                {
                    store.Dispatch(new QueryDataSuccessAction(connection, response.Item, sheetName, firstImport));
                }
                else
                {
                    log.Error($"Query failed: {response.Status} {response.Message}");
                    DispatchErrorActions(store.Dispatch, response.Item?.Status);
                }
            }
            catch (Exception e)
            {
                log.Error("Query failed", e);
                DispatchErrorActions(store.Dispatch);
            }
        }
    }
}
