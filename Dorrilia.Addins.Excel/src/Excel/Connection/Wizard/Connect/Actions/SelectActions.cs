/*
 * Payloads of the connect page's choices: a workspace or model by Guid, a module by numeric id
 * with its name, and the text typed to filter the module list.
 */
using System;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Connection.Wizard.Connect.Actions
{
    public class SelectWorkspaceAction : IConnectAction, IAction
    {
        public SelectWorkspaceAction(Guid wsId)
        {
            WsId = wsId;
        }

        public Guid WsId { get; }
    }

    public class SelectModelAction : IConnectAction, IAction
    {
        public SelectModelAction(Guid modelId)
        {
            ModelId = modelId;
        }

        public Guid ModelId { get; }
    }

    public class SelectModuleAction : IConnectAction, IAction
    {
        /// <summary>
        /// Carries the name alongside the id, matching the ModuleId and ModuleName pair that
        /// ConnectState holds.
        /// </summary>
        public SelectModuleAction(long moduleId, string moduleName)
        {
            ModuleId = moduleId;
            ModuleName = moduleName;
        }

        public long ModuleId { get; }
        public string ModuleName { get; }
    }

    public class FilterModulesAction : IConnectAction, IAction
    {
        public FilterModulesAction(string filter)
        {
            Filter = filter;
        }

        public string Filter { get; }
    }
}
