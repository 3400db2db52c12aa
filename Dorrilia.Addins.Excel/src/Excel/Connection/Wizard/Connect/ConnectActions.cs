/*
 * Static factory methods that each wrap their arguments in a new connect-wizard action object.
 * ConnectReducer reacts to the workspace, model, module and connection-name actions built here,
 * and returns the previous state unchanged for the two filter actions.
 */
using System;
using Dorrilia.Addins.Excel.Connection.Wizard.Connect.Actions;

namespace Dorrilia.Addins.Excel.Connection.Wizard.Connect
{
    public static class ConnectActions
    {
        
        public static SelectModelAction SelectModel(Guid modelId)
        {
            return new SelectModelAction(modelId);
        }

        public static FilterModelsAction FilterModels(string filter)
        {
            return new FilterModelsAction(filter);
        }

        public static SelectModuleAction SelectModule(long moduleId, string moduleName)
        {
            return new SelectModuleAction(moduleId, moduleName);
        }

        public static FilterModulesAction FilterModules(string filter)
        {
            return new FilterModulesAction(filter);           
        }

        /// <summary>
        /// Selecting a workspace makes ConnectReducer clear the model and module choices.
        /// </summary>
        public static SelectWorkspaceAction SelectWorkspace(Guid wsId)
        {
            return new SelectWorkspaceAction(wsId);
        }

        public static SetConnectionNameAction SetConnectionName(string name)
        {
            return new SetConnectionNameAction(name);
        }
    }
}
