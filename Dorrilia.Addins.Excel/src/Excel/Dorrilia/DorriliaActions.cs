/*
 * Builds Redux-style actions and helper calls that fetch workspaces, models, modules and
 * dimensions from the Quatavio service client, which is resolved through the Ninject kernel. Each
 * public async action dispatches a request action, with a spinner start and stop in the Get
 * variants. It then calls a private Send helper, which dispatches a success action with the
 * response item, or logs and dispatches a failed action. Most calls go through ExecuteAsync and
 * block on Result, and their start-up cancellation is tied to the wizard's CancelApiCallsTokenSrc
 * in the store state. The dimension paths append a synthetic LINEITEM dimension sized by the
 * module's line-item count, and the wizard path also fetches dimensions referenced by entity-typed
 * line items. The DRU functions return the response item directly, or null after a logged
 * exception, and dispatch nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using log4net;
using Dorrilia.Redux;
using Dorrilia.Addins.Excel.Dorrilia.Actions;
using Dorrilia.Addins.Excel.Components.Actions;
using Dorrilia.Addins.Excel.Connection.Actions;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.States;
using Quatavio.Service.Client.BModel;
using Ninject;
using Quatavio.Service.Client;
using System.Threading;
using Dorrilia.Addins.Excel.Connection.Wizard.States;
using System.Reflection;
using Module = Quatavio.Service.Client.BModel.Module;

namespace Dorrilia.Addins.Excel.Dorrilia
{
    public static class DorriliaActions
    {
        /// <summary>
        /// GetCurrentMethod().DeclaringType resolves to this static class, so log entries are
        /// tagged with it without a typeof reference.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Fetches dimensions for the wizard, including dimensions referenced by the module's
        /// entity line items. The module must already be in the Dorrilia cache with its line items.
        /// </summary>
        public static AsyncAction<AppState> GetDimensions(Guid wsId, Guid modelId, long moduleId)
        {
            return new AsyncAction<AppState>(async (Dispatcher dispatch, Func<AppState> getState) =>
            {
                // State is read once, so the cancel token used for the fetch comes from this
                // snapshot of the wizard state.
                var state = getState();
                var wizardState = state.Wizard;
                var module = state.Dorrilia.GetModuleWithLineItems(modelId, moduleId);
                // The failed action is dispatched before any spinner starts, so this early return
                // leaves no spinner running.
                if (module == null)
                {
                    dispatch(new GetDimensionsFailedAction("module not found in cache"));
                    return;
                }

                dispatch(SpinActions.StartSpin(SpinActions.Spinners.Module));
                dispatch(new GetDimensionsRequestAction());

                // Awaited so StopSpin runs only after the fetch finishes. The helper catches its
                // own exceptions, so StopSpin is also reached after a failure.
                await SendGetDimensionsWithLineItemDimensionsHttpRequest(dispatch, wsId, modelId, module, wizardState.CancelApiCallsTokenSrc.Token);

                dispatch(SpinActions.StopSpin(SpinActions.Spinners.Module));
            });
        }

        /// <summary>
        /// Performs the same cache check as GetDimensions, but without a spinner or request action.
        /// It uses the blocking helper, which adds only the LINEITEM dimension and fetches no
        /// external dimensions.
        /// </summary>
        public static AsyncAction<AppState> RefreshDimensions(Guid workspaceId, Guid modelId, long moduleId, CancellationToken token)
        {
            return new AsyncAction<AppState>(async (Dispatcher dispatch, Func<AppState> getState) =>
            {
                var module = getState().Dorrilia.GetModuleWithLineItems(modelId, moduleId);
                if (module == null)
                {
                    dispatch(new GetDimensionsFailedAction("module not found in cache"));
                    return;
                }

                // The returned list is discarded here; the outcome reaches the store only through
                // the helper's dispatches.
                SendGetDimensionsHttpRequest(dispatch, workspaceId, modelId, module, token);
            });
        }

        /// <summary>
        /// Re-fetches a module's dimensions and rebuilds a saved connection's row, column and page
        /// axes from the fresh objects, keeping the connection's stored id order.
        /// </summary>
        public static AsyncAction<AppState> RefreshConnectionDimensions(ConnectionModel connection, Module module)
        {
            // The ids are captured when the action is built, not when it is dispatched.
            Guid wsId = connection.WorkspaceId;
            Guid modelId = connection.ModelId;

            return new AsyncAction<AppState>(async (Dispatcher dispatch, Func<AppState> getState) =>
            {
                // Null means the helper already dispatched a failed action, either for a bad
                // status or for an exception, so the connection is left as it was.
                var dimensions = SendGetDimensionsHttpRequest(dispatch, wsId, modelId, module, Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc.Token);
                if (dimensions == null)
                {
                    return;
                }

                List<Dimension> rows = new List<Dimension>();
                List<Dimension> columns = new List<Dimension>();
                List<Dimension> pages = new List<Dimension>();

                // Ids with no matching fetched dimension are dropped silently, so an axis can
                // shrink. For example, row ids [5, 9] with only 9 returned give rows [9].
                foreach (var rowDimId in connection.RowDimensionIds)
                {
                    var dimension = dimensions.Find(dim => dim.Id.Equals(rowDimId));
                    if (dimension != null)
                    {
                        rows.Add(dimension);
                    }
                }
                foreach (var colDimId in connection.ColumnDimensionIds)
                {
                    var dimension = dimensions.Find(dim => dim.Id.Equals(colDimId));
                    if (dimension != null)
                    {
                        columns.Add(dimension);
                    }
                }
                foreach (var pageDimId in connection.PageDimensionIds)
                {
                    var dimension = dimensions.Find(dim => dim.Id.Equals(pageDimId));
                    if (dimension != null)
                    {
                        pages.Add(dimension);
                    }
                }

                // The connection id selects which connection's axes are replaced with the three
                // rebuilt lists.
                dispatch(ConnectionActions.ReloadConnectionDimensions(connection.Id, rows, columns, pages));
            });
        }

        /// <summary>
        /// Blocking fetch: ExecuteAsync runs GetDimensions on the thread pool and Result waits for
        /// it. The client call takes its token from the store's wizard state. On success, a
        /// LINEITEM dimension is appended, a success action with an empty external list is
        /// dispatched, and the augmented list is returned.
        /// </summary>
        private static List<Dimension> SendGetDimensionsHttpRequest(Dispatcher dispatch, Guid wsId, Guid modelId, Module module, CancellationToken token)
        {
            try
            {
                long moduleId = module.Id;
                var response = ExecuteAsync(() => Store.NinjectKernel.Get<IQuatavioServiceClient>().GetDimensions(wsId, modelId, moduleId,
                    Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc.Token)).Result;

                if (response.Status == ClientStatus.Success)
                {
                    // Null LineItems counts as 0. A module with 12 line items gives a LINEITEM
                    // Size of 12, and one with null LineItems gives 0.
                    int num = module.LineItems?.Count ?? 0;
                    // Appending mutates response.Item itself, so both the dispatched list and the
                    // returned list contain the LINEITEM entry, whose id is the module id.
                    response.Item.Add(
                        new Dimension(moduleId, "LINEITEM") { Levels = new List<Level>(), Type = "LINEITEM", Size = num });
                    List<Dimension> dimensions = new List<Dimension>();
                    dispatch(new GetDimensionsSuccessAction(response.Item, dimensions));
                }
                else
                {
                    dispatch(new GetDimensionsFailedAction(""));
                    return null;
                }
                // Only a successful status reaches this return; a failed status returns null
                // after the failed action was dispatched.
                return response.Item;
            }
            catch (Exception ex)
            {
                // Exceptions thrown through Result arrive wrapped in an AggregateException, so the
                // dispatched message is the aggregate's message, not the inner one.
                log.Error("Error getting Dimensions: ", ex);
                dispatch(new GetDimensionsFailedAction(ex.Message));
            }
            return null;
        }

        /// <summary>
        /// Wizard fetch, run inside Task.Run: it gets the module's dimensions, appends LINEITEM,
        /// then fetches each external entity dimension one by one. A single success action carries
        /// both lists. A Canceled status at either level is neither logged nor dispatched.
        /// </summary>
        private static async Task SendGetDimensionsWithLineItemDimensionsHttpRequest(Dispatcher dispatch, Guid wsId, Guid modelId, Module module, CancellationToken token)
        {
            try
            {
                // If the store token is already canceled when Task.Run is called, the task is
                // canceled without running. The await then throws, and the catch below turns that
                // into a failed action.
                await Task.Run(() =>
                {
                    long moduleId = module.Id;
                    var response = Store.NinjectKernel.Get<IQuatavioServiceClient>()
                        .GetDimensions(wsId, modelId, moduleId, token);

                    if (response.Status == ClientStatus.Success)
                    {
                        int num = module.LineItems?.Count ?? 0;
                        response.Item.Add(
                            new Dimension(moduleId, "LINEITEM") { Levels = new List<Level>(), Type = "LINEITEM", Size = num });
                        List<Dimension> dimensions = new List<Dimension>();

                        // External ids are computed after LINEITEM is appended, so the module id
                        // also counts as a known dimension id.
                        var externalDimensions = ExternalDimensions(module.LineItems, response.Item);
                        // Each external dimension is requested sequentially. A failed response is
                        // logged and skipped, so one missing dimension does not fail the whole
                        // fetch.
                        foreach (var ed in externalDimensions)
                        {
                            var edResponse = Store.NinjectKernel.Get<IQuatavioServiceClient>()
                                .GetDimension(wsId, modelId, moduleId, ed, token);
                            if (edResponse.Status == ClientStatus.Success)
                                dimensions.Add(edResponse.Item);
                            else if (edResponse.Status != ClientStatus.Canceled)
                                LogGetDimensionError(wsId, modelId, moduleId, ed, edResponse);
                        }

                        dispatch(new GetDimensionsSuccessAction(response.Item, dimensions));
                    }
                    else if (response.Status != ClientStatus.Canceled)
                    {
                        LogGetDimensionsError(wsId, modelId, moduleId, response);
                        dispatch(new GetDimensionsFailedAction(response.Message));
                    }
                }, Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc.Token);
            }
            catch (Exception ex)
            {
                log.Error("Error getting Dimensions: ", ex);
                dispatch(new GetDimensionsFailedAction(ex.Message));
            }
        }

        /// <summary>
        /// Returns the DimensionAid of each ENTITY-typed line item whose dimension is not in the
        /// given list, in line-item order. Duplicates are kept. For example, with ids [10, 20] and
        /// ENTITY aids 20, 30, 30 the result is [30, 30], which causes two fetches of dimension 30.
        /// </summary>
        private static List<long> ExternalDimensions(List<LineItem> lineItems, List<Dimension> dimensions)
        {
            List<long> external = new List<long>();
            // Ids are projected once so that each line item does a Contains check against plain
            // longs.
            List<long> ids = dimensions.ConvertAll(x => x.Id);

            foreach (var lineItem in lineItems)
            {
                if (lineItem.LineItemFormat.DataType.ToDataType() == DataType.ENTITY &&
                    !ids.Contains(lineItem.LineItemFormat.DimensionAid)) // dimension isn't in list
                    external.Add(lineItem.LineItemFormat.DimensionAid);
            }
            return external;
        }

        /// <summary>
        /// Logs the workspace/model/module path with the status and message. Callers skip Canceled
        /// responses, so they never reach this log.
        /// </summary>
        private static void LogGetDimensionsError(Guid wsId, Guid modelId, long moduleId, ClientResponse<List<Dimension>> response)
        {
            log.Error($"Error getting Dimensions for a workspace {wsId.ToString()}/" +
                      $"{modelId.ToString()}/" +
                      $"{moduleId}, " +
                      $"Call to GetDimension Returned status {response.Status} with Message {response.Message}");
        }

        /// <summary>
        /// Same as the list logger, with the external dimension id appended to the path.
        /// </summary>
        private static void LogGetDimensionError(Guid wsId, Guid modelId, long moduleId, long dimId, ClientResponse<Dimension> response)
        {
            log.Error($"Error getting Dimension for a workspace {wsId.ToString()}/" +
                      $"{modelId.ToString()}/" +
                      $"{moduleId}/" +
                      $"{dimId}, " +
                      $"Call to GetDimension Returned status {response.Status} with Message {response.Message}");
        }

        /// models
        public static GetModelsFailedAction GetModelsFailed(string msg)
        {
            return new GetModelsFailedAction(msg);
        }

        public static GetModelsSuccessAction GetModelsSuccess(Guid wsId, List<Model> models)
        {
            return new GetModelsSuccessAction(wsId, models);
        }

        /// <summary>
        /// Wraps a blocking models fetch in the workspace spinner. The lambda has no await, so it
        /// runs to completion on the thread that invokes it.
        /// </summary>
        public static AsyncAction<AppState> GetModels(Guid workspaceId)
        {
            return new AsyncAction<AppState>(async (Dispatcher dispatch, Func<AppState> getState) =>
            {
                var wizardState = getState().Wizard;
                dispatch(SpinActions.StartSpin(SpinActions.Spinners.Workspace));
                dispatch(new GetModelsRequestAction());

                SendGetModelsHttpRequest(dispatch, workspaceId);

                dispatch(SpinActions.StopSpin(SpinActions.Spinners.Workspace));
            });
        }

        /// <summary>
        /// Has no request action and no spinner. The helper reads the cancel token from the store's
        /// wizard state.
        /// </summary>
        public static AsyncAction<AppState> RefreshModels(Guid workspaceId, CancellationToken token)
        {
            return new AsyncAction<AppState>(async (Dispatcher dispatch, Func<AppState> getState) =>
            {
                SendGetModelsHttpRequest(dispatch, workspaceId);
            });
        }

        /// <summary>
        /// On success the models are dispatched together with their workspace id. A bad status is
        /// logged and dispatched with the response message, and an exception is dispatched with the
        /// exception message.
        /// </summary>
        private static void SendGetModelsHttpRequest(Dispatcher dispatch, Guid workspaceId)
        {
            try
            {
                var response = ExecuteAsync(() => Store.NinjectKernel.Get<IQuatavioServiceClient>().GetModels(workspaceId,
                    Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc.Token)).Result;
                if (response.Status == ClientStatus.Success)
                {
                    dispatch(GetModelsSuccess(workspaceId, response.Item));
                }
                else
                {
                    LogGetModelsError(workspaceId, response);
                    dispatch(GetModelsFailed(response.Message));
                }
            }
            catch (Exception ex)
            {
                log.Error("Error getting Models: ", ex);
                dispatch(GetModelsFailed(ex.Message));
            }
        }

        private static void LogGetModelsError(Guid wsId, ClientResponse<List<Model>> response)
        {
            log.Error($"Error getting Models for a workspace {wsId.ToString()}, " +
                      $"Call Returned status {response.Status} with Message {response.Message}");
        }

        /// Modules

        public static GetModulesFailedAction GetModulesFailed(string msg)
        {
            return new GetModulesFailedAction(msg);
        }

        /// <summary>
        /// Same shape as GetModels, using the model spinner around the modules fetch.
        /// </summary>
        public static AsyncAction<AppState> GetModules(Guid workspaceId, Guid modelId)
        {
            return new AsyncAction<AppState>(async (Dispatcher dispatch, Func<AppState> getState) =>
            {
                var wizardState = getState().Wizard;
                dispatch(SpinActions.StartSpin(SpinActions.Spinners.Model));
                dispatch(new GetModulesRequestAction());

                SendGetModulesHttpRequest(dispatch, workspaceId, modelId);

                dispatch(SpinActions.StopSpin(SpinActions.Spinners.Model));
            });
        }

        /// <summary>
        /// Same as the models refresh: no request action, no spinner, and the store's wizard token
        /// is used for cancellation.
        /// </summary>
        public static AsyncAction<AppState> RefreshModules(Guid workspaceId, Guid modelId, CancellationToken token)
        {
            return new AsyncAction<AppState>(async (Dispatcher dispatch, Func<AppState> getState) =>
            {
                SendGetModulesHttpRequest(dispatch, workspaceId, modelId);
            });
        }

        /// <summary>
        /// A failed status dispatches an empty message, so the status and message reach only the
        /// log. An exception dispatches its message.
        /// </summary>
        private static void SendGetModulesHttpRequest(Dispatcher dispatch, Guid workspaceId, Guid modelId)
        {
            try
            {
                var response = ExecuteAsync(() => Store.NinjectKernel.Get<IQuatavioServiceClient>().GetModules(workspaceId, modelId,
                    Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc.Token)).Result;
                if (response.Status == ClientStatus.Success)
                {
                    // The success action keys the returned modules by the model id they were
                    // requested for.
                    dispatch(new GetModulesSuccessAction(modelId, response.Item));
                }
                else
                {
                    LogGetModulesError(workspaceId, modelId, response);
                    dispatch(GetModulesFailed(""));
                }
            }
            catch (Exception ex)
            {
                log.Error("Error getting Modules: ", ex);
                dispatch(GetModulesFailed(ex.Message));
            }
        }

        private static void LogGetModulesError(Guid workspaceId, Guid modelId, ClientResponse<List<Module>> response)
        {
            log.Error($"Error getting Modules for a workspace {workspaceId.ToString()}, model {modelId.ToString()}, " +
                            $"Call Returned status {response.Status} with Message {response.Message}");
        }

        /// Workspaces

        public static GetWorkspacesFailedAction GetWorkspacesFailed(string msg)
        {
            return new GetWorkspacesFailedAction(msg);
        }

        public static GetWorkspacesSuccessAction GetWorkspacesSuccess(List<Workspace> workspaces)
        {
            return new GetWorkspacesSuccessAction(workspaces);
        }

        /// <summary>
        /// Unlike the models and modules paths, this one uses no spinner. It dispatches the request
        /// action and then blocks on the fetch.
        /// </summary>
        public static AsyncAction<AppState> GetWorkspaces()
        {
            return new AsyncAction<AppState>(async (Dispatcher dispatch, Func<AppState> getState) =>
            {
                var wizardState = getState().Wizard;
                dispatch(new GetWorkspacesRequestAction());
                SendGetWorkspacesHttpRequest(dispatch, wizardState.CancelApiCallsTokenSrc.Token);
            });
        }

        public static AsyncAction<AppState> RefreshWorkspaces(CancellationToken token)
        {
            return new AsyncAction<AppState>(async (Dispatcher dispatch, Func<AppState> getState) =>
            {
                SendGetWorkspacesHttpRequest(dispatch, token);
            });
        }

        /// <summary>
        /// Public so that callers can get the list as well as the dispatches. It returns the
        /// workspaces on success and null after dispatching a failed action.
        /// </summary>
        public static List<Workspace> SendGetWorkspacesHttpRequest(Dispatcher dispatch, CancellationToken token)
        {
            try
            {
                var response = ExecuteAsync(() => Store.NinjectKernel.Get<IQuatavioServiceClient>().GetWorkspaces(
                    Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc.Token)).Result;
                if (response.Status == ClientStatus.Success)
                {
                    dispatch(DorriliaActions.GetWorkspacesSuccess(response.Item));
                    return response.Item;
                }

                LogGetWorkspacesError(response);
                dispatch(GetWorkspacesFailed(response.Message));
            }
            catch (Exception ex)
            {
                log.Error("Error getting Workspaces: ", ex);
                dispatch(GetWorkspacesFailed(ex.Message));
            }
            return null;
        }

        /// <summary>
        /// Runs the function on the thread pool with the wizard's current cancel token. The token
        /// only stops the task from starting; a token already canceled yields a canceled task, and
        /// Result then throws an AggregateException.
        /// </summary>
        public static Task<T> ExecuteAsync<T>(Func<T> function)
        {
            return Task.Run(() => function(), Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc.Token);
        }


        #region  Functions actions

        /// <summary>
        /// These functions return response.Item without checking Status or dispatching, so a
        /// non-success response yields whatever Item holds. An exception is logged and gives null.
        /// The caller's token goes to the client call, while ExecuteAsync still uses the wizard
        /// token to start the task.
        /// </summary>
        public static List<Workspace> DRUSendGetWorkspacesHttpRequest(CancellationToken token)
        {
            try
            {
                var response = ExecuteAsync(() => Store.NinjectKernel.Get<IQuatavioServiceClient>().GetWorkspaces(token)).Result;
                return response.Item;
            }
            catch (Exception ex)
            {
                log.Error("Error getting Workspaces: ", ex);
            }
            return null;
        }

        public static List<Model> DruSendGetModelsHttpRequest(Guid workspaceId, CancellationToken token)
        {
            try
            {
                var response = ExecuteAsync(() => Store.NinjectKernel.Get<IQuatavioServiceClient>().GetModels(workspaceId, token)).Result;
                return response.Item;
            }
            catch (Exception ex)
            {
                log.Error("Error getting Models: ", ex);
            }

            return null;
        }

        public static List<Module> DRUGetModulesHttpRequest(Guid workspaceId, Guid modelId, CancellationToken token)
        {
            try
            {
                var response = ExecuteAsync(() => Store.NinjectKernel.Get<IQuatavioServiceClient>().GetModules(workspaceId, modelId,
                    token)).Result;
                // After the fetch, the client's session id is copied into the stored login state
                // by direct assignment, not through a dispatched action.
                var sessionId = Store.NinjectKernel.Get<IQuatavioServiceClient>().SessionId;
                Store.Instance.GetState().Authentication.Login.SessionId = sessionId;

                return response.Item;
            }
            catch (Exception ex)
            {
                log.Error("Error getting Modules: ", ex);
            }

            return null;
        }

        public static Module DRUGetModuleHttpRequest(Guid workspaceId, Guid modelId, long moduleId, CancellationToken token)
        {
            try
            {
                var response = ExecuteAsync(() => Store.NinjectKernel.Get<IQuatavioServiceClient>().GetModule(workspaceId, modelId, moduleId,
                    token)).Result;
                return response.Item;
            }
            catch (Exception ex)
            {
                log.Error("Error getting Modules: ", ex);
            }

            return null;
        }

        /// <summary>
        /// Calls RefreshModule directly on the calling thread, without ExecuteAsync, and ignores
        /// its result. An exception is only logged.
        /// </summary>
        public static void ForceModuleMetadataRefresh(Guid workspaceId, Guid modelId, long moduleId, CancellationToken token)
        {
            try
            {
                Store.NinjectKernel.Get<IQuatavioServiceClient>().RefreshModule(workspaceId, modelId, moduleId, token);
            }
            catch (Exception ex)
            {
                log.Error("Error getting Modules: ", ex);
            }
        }

        /// <summary>
        /// Returns the raw dimension list, without the synthetic LINEITEM entry that the
        /// dispatching helpers append.
        /// </summary>
        public static List<Dimension> DRUGetDimensionsHttpRequest(Guid workspaceId, Guid modelId, long moduleId, CancellationToken token)
        {
            try
            {
                var response = ExecuteAsync(() => Store.NinjectKernel.Get<IQuatavioServiceClient>().GetDimensions(workspaceId, modelId,
                    moduleId, token)).Result;
                return response.Item;
            }
            catch (Exception ex)
            {
                log.Error("Error getting Dimensions: ", ex);
            }

            return null;
        }

        public static Dimension DRUGetDimensionHttpRequest(Guid workspaceId, Guid modelId, long moduleId, long dimensionId, CancellationToken token)
        {
            try
            {
                var response = ExecuteAsync(() => Store.NinjectKernel.Get<IQuatavioServiceClient>().GetDimension(workspaceId, modelId,
                    moduleId, dimensionId, token)).Result;
                return response.Item;
            }
            catch (Exception ex)
            {
                log.Error("Error getting Dimension: ", ex);
            }
            return null;
        }

        /// <summary>
        /// Members are fetched for one dimension of the given module, and the client's list is
        /// returned unchanged.
        /// </summary>
        public static List<DimensionMember> DRUGetDimensionMembersHttpRequest(Guid workspaceId, Guid modelId, long moduleId, long dimensionId, CancellationToken token)
        {
            try
            {
                var response = ExecuteAsync(() => Store.NinjectKernel.Get<IQuatavioServiceClient>().GetDimensionMembers(workspaceId,
                    modelId, moduleId, dimensionId, token)).Result;
                return response.Item;
            }
            catch (Exception ex)
            {
                log.Error("Error getting Dimension members: ", ex);
            }

            return null;
        }

        public static List<LineItem> DRUGetLineItemsHttpRequest(Guid workspaceId, Guid modelId, long moduleId, CancellationToken token)
        {
            try
            {
                var response = ExecuteAsync(() => Store.NinjectKernel.Get<IQuatavioServiceClient>().GetLineItems(workspaceId, modelId,
                    moduleId, token)).Result;
                return response.Item;
            }
            catch (Exception ex)
            {
                log.Error("Error getting line Items: ", ex);
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Logs the status and message of a failed workspaces call. It has no ids to include
        /// because the request takes none.
        /// </summary>
        private static void LogGetWorkspacesError(ClientResponse<List<Workspace>> response)
        {
            log.Error($"Error getting Workspaces, " +
                      $"Call Returned status {response.Status} with Message {response.Message}");
        }
    }
}
