/*
 * Declares the module request and failure actions, and the helpers that fetch one module from the
 * service client and turn the result into store actions. GetModule returns a thunk that starts the
 * module spinner, dispatches the request, fetches through FetchModule, dispatches success or
 * failure, and then stops the spinner. CheckModuleAccess dispatches to Store.Instance directly: it
 * first checks that the connection's workspace appears among the returned workspaces, then fetches
 * the module and reports whether access is granted. Both paths pass the wizard state's
 * cancellation token to the service calls.
 */
using System;
using System.Net.Http;
using System.Reflection;
using Dorrilia.Addins.Excel.Components.Actions;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Redux;
using Quatavio.Service.Client;
using Quatavio.Service.Client.BModel;
using log4net;
using Ninject;
using Module = Quatavio.Service.Client.BModel.Module;
using Dorrilia.Addins.Excel.Connection.Wizard.States;

namespace Dorrilia.Addins.Excel.Dorrilia.Actions {
    public class GetModuleRequestAction : IAction {
        public override bool Equals(object obj) {
            return obj != null && GetType() == obj.GetType();
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

    public class GetModuleFailedAction : FailedActionBase {
        public GetModuleFailedAction() { }

        public GetModuleFailedAction(string message) : base(message) { }

        public override bool Equals(object obj) {
            return obj != null && GetType() == obj.GetType();
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }


    public static class ModuleActions {
        /// <summary>
        /// The logger is named after the declaring type of the static initializer, which is
        /// ModuleActions.
        /// </summary>
        private static readonly ILog Log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        public static GetModuleRequestAction GetModuleRequestAction() {
            return new GetModuleRequestAction();
        }

        public static GetModuleSuccessAction GetModuleSuccessAction(Guid modelId, Module module) {
            return new GetModuleSuccessAction(modelId, module);
        }

        public static GetModuleFailedAction GetModuleActionFailed(string msg) {
            // A null or empty message falls back to the parameterless constructor, so Message ends
            // up null. For example, passing "" yields a failure whose Message is null.
            return !string.IsNullOrEmpty(msg) ? new GetModuleFailedAction(msg) : new GetModuleFailedAction();
        }

        public static ModulePermissionAction UserModulePermission(bool hasAccess) {
            return new ModulePermissionAction(hasAccess);
        }

        public static AsyncAction<AppState> GetModule(Guid workspaceId, Guid modelId, long moduleId) {
            // The body runs only when the returned delegate is invoked with dispatch and getState.
            return async (dispatch, getState) => {
                try {
                    // The spinner starts before anything can fail, so the StopSpin placed after
                    // the try/catch runs after success, after an error status and after a caught
                    // exception alike.
                    dispatch(SpinActions.StartSpin(SpinActions.Spinners.Module));
                    dispatch(GetModuleRequestAction());
                    WizardState wizard = getState().Wizard;

                    // FetchModule blocks until the service call completes.
                    ClientResponse<Module> clientResponse = FetchModule(workspaceId, modelId, moduleId);

                    // Only Success stores the module. Any other status is logged with the ids and
                    // dispatched as a failure that carries the response's message.
                    if (clientResponse.Status == ClientStatus.Success) {
                        dispatch(GetModuleSuccessAction(modelId, clientResponse.Item));
                    } else {
                        LogGetModuleError(workspaceId, modelId, clientResponse);
                        dispatch(GetModuleActionFailed(clientResponse.Message));
                    }
                } catch (Exception ex) {
                    // An exception thrown while fetching or dispatching is logged and reported as
                    // a failure with the exception's message, and the spinner is still stopped
                    // afterwards.
                    Log.Error("Error getting Module: ", ex);
                    dispatch(GetModuleActionFailed(ex.Message));
                }

                dispatch(SpinActions.StopSpin(SpinActions.Spinners.Module));
            };
        }

        /// <summary>
        /// Works synchronously against Store.Instance rather than through a thunk. Each path ends
        /// by dispatching a permission action, and that action carries false when anything throws.
        /// </summary>
        public static void CheckModuleAccess(ConnectionModel connection) {
            try {
                Guid workspaceId = connection.WorkspaceId;
                Guid modelId = connection.ModelId;
                long moduleId = connection.ModuleId;

                //get workspaces available and check if the one for the current connection is there.
                var workspaces = DorriliaActions.DRUSendGetWorkspacesHttpRequest(Store.Instance.GetState().Wizard
                                                                                      .CancelApiCallsTokenSrc.Token);
                Workspace findNoNullWorkspace = null;

                // A null workspace list is treated like a missing workspace, so access is denied.
                if (workspaces != null) findNoNullWorkspace = workspaces.Find(w => w.Id == workspaceId);

                if (findNoNullWorkspace == null)
                    Store.Instance.Dispatch(UserModulePermission(false));
                else {
                    // A successful fetch caches the module in state whether or not access is
                    // granted below.
                    ClientResponse<Quatavio.Service.Client.BModel.Module>
                        moduleItemResponse = FetchModule(workspaceId, modelId, moduleId);
                    if (moduleItemResponse.Status == ClientStatus.Success) {
                        Store.Instance.Dispatch(GetModuleSuccessAction(modelId, moduleItemResponse.Item));
                    }

                    // Access requires a successful fetch and a module with at least one line item
                    // and at least one cell. For example, a module with 5 line items and 0 cells
                    // gives false.
                    Store.Instance.Dispatch(UserModulePermission(moduleItemResponse.Status == ClientStatus.Success
                                                                 && moduleItemResponse.Item.LineItemCount > 0
                                                                 && moduleItemResponse.Item.CellCount > 0));
                }
            } catch (Exception ex) {
                Log.Error("Error getting Module: ", ex);
                Store.Instance.Dispatch(UserModulePermission(false));
            }
        }

        /// <summary>
        /// Blocks on the async call and returns the response. If the call throws, it logs the error
        /// and returns null instead.
        /// </summary>
        public static ClientResponse<Module>
            FetchModule(Guid workspaceId, Guid modelId, long moduleId) {
            try {
                // The client is resolved from the Ninject kernel each time the lambda runs, and
                // the wizard's token is read at that moment. Result rethrows a faulted task
                // wrapped in an AggregateException, which the catch below logs.
                var clientResponse = DorriliaActions.ExecuteAsync(() =>
                                                                      Store
                                                                          .NinjectKernel.Get<IQuatavioServiceClient>().
                                                                          GetModule(workspaceId, modelId, moduleId,
                                                                              Store.Instance.GetState().Wizard
                                                                                   .CancelApiCallsTokenSrc.Token))
                    .Result;
                return clientResponse;
            } catch (Exception ex) {
                Log.Error("Error getting Module: ", ex);
            }

            return null;
        }

        /// <summary>
        /// The log text contains the workspace id, the model id, the status and the message, but
        /// not the module id.
        /// </summary>
        private static void LogGetModuleError(Guid workspaceId, Guid modelId, ClientResponse<Module> response) {
            Log.Error(
                $"Error getting Module for a workspace {workspaceId.ToString()}, model {modelId.ToString()}, Call Returned status {response.Status} with Message {response.Message}");
        }
    }
}
