/*
 * Reduces workspace, model, module and dimension metadata into DorriliaState. Each success action
 * yields a new state copied from the previous one, with one part replaced or updated. The clear
 * action and the disconnect action yield fresh empty collections, and any other action returns the
 * previous state unchanged. A null previous state starts from the shared initial state.
 */
using System;
using System.Collections.Generic;
using Dorrilia.Addins.Excel.Dorrilia.Actions;
using Dorrilia.Addins.Excel.Authentication.Actions;
using Dorrilia.Addins.Excel.Components.Actions;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Redux;
using Quatavio.Service.Client.BModel;
using Newtonsoft.Json;
using Module = Quatavio.Service.Client.BModel.Module;

namespace Dorrilia.Addins.Excel.Dorrilia {
    public static class DorriliaReducers {
        public static DorriliaState initialDorriliaState = new DorriliaState(
            new List<Workspace>(), new Dictionary<Guid, List<Model>>(),
            new Dictionary<Guid, List<Module>>(), new Dictionary<Guid, List<Module>>(),
            new List<Dimension>());

        public static Reducer<DorriliaState> DorriliaReducer = (previousState, action) => {
            // The first reduction may receive null, and from then on this shared instance is the
            // base.
            previousState = previousState ?? initialDorriliaState;

            if (action is GetWorkspacesSuccessAction successAction) {
                List<Workspace> workspaces = successAction.Workspaces;
                // The whole workspace list is replaced by the latest result.
                return new DorriliaState(previousState, workspaces: workspaces);
            } else if (action is GetModelsSuccessAction action1) {
                Guid workspaceId = action1.WorkspaceId;
                List<Model> models = action1.Models;
                // Models is keyed by workspace id. The indexer initializer sets one entry on the
                // new state's dictionary and replaces any earlier list stored for that workspace.
                return new DorriliaState(previousState) {
                    Models = {[workspaceId] = models}
                };
            } else if (action is GetModulesSuccessAction getModulesSuccessAction) {
                Guid modelId = getModulesSuccessAction.ModelId;
                List<Module> modules = getModulesSuccessAction.Modules;
                // Modules is keyed by model id, and the latest list for a model overwrites any
                // earlier one.
                return new DorriliaState(previousState) {
                    Modules = {[modelId] = modules}
                };
            } else if (action is GetDimensionsSuccessAction dimensionSuccessAction) {
                GetDimensionsSuccessAction success = dimensionSuccessAction;
                // Dimensions are not keyed, so the latest result replaces the whole list.
                return new DorriliaState(previousState, dimensions: success.dimensions);
            } else if (action is GetModuleSuccessAction getModuleSuccessAction) {
                GetModuleSuccessAction successAction1 = getModuleSuccessAction;
                Guid modelId = successAction1.ModelId;
                Module module = successAction1.Module;

                // ModulesAndLineItems holds single modules fetched one at a time, grouped by model
                // id, separately from the Modules lists.
                DorriliaState newState = new DorriliaState(previousState);

                // Whether this list is shared with previousState depends on how the DorriliaState
                // copy constructor copies it, and that constructor is not part of these files.
                List<Module> modules = newState.ModulesAndLineItems.ContainsKey(modelId)
                    ? newState.ModulesAndLineItems[modelId]
                    : new List<Module>();

                // Removing by Id before adding keeps one entry per module id. For example, a list
                // holding modules 3 and 7 that receives module 7 ends as 3 followed by the new 7.
                modules.RemoveAll(m => m.Id == module.Id);
                modules.Add(module);
                // Writing the list back covers the case where a new list was created because the
                // model had no entry yet.
                newState.ModulesAndLineItems[modelId] = modules;

                return newState;
            } else if (action is ClearMetadataCacheAction
                       || action is AuthenticateDisconnectAction) {
                // Builds new empty collections instead of returning initialDorriliaState, so the
                // reset state shares no collections with that instance.
                return new DorriliaState(
                    new List<Workspace>(), new Dictionary<Guid, List<Model>>(),
                    new Dictionary<Guid, List<Module>>(), new Dictionary<Guid, List<Module>>(),
                    new List<Dimension>());
            }

            // An unhandled action returns the same instance, and that instance is the initial
            // state when the previous state was null.
            return previousState;
        };
    }
}
