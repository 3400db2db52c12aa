/*
 * Derives view data for the connect wizard from the app state: workspace, model and module lists,
 * the current selections, enable flags, filters and spinner flags. Each level is looked up from
 * the one above, so a missing workspace yields empty model and module lists. A second selector
 * decides whether the connect page has enough input to proceed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Addins.Excel.Models;
using Dorrilia.Addins.Excel.Selectors;
using Dorrilia.Addins.Excel.States;
using Quatavio.Service.Client.BModel;

namespace Dorrilia.Addins.Excel.Connection.Wizard.Connect
{
    public static class ConnectSelectors
    {
        public static Selector<AppState, ConnectViewModel> ConnectSelector = state =>
        {
            var appState = state.Dorrilia;
            var uiState = state.Ui;
            var wizardState = state.Wizard;
            var workspaces = appState.Workspaces?.Select(w => new ItemModel(w.Id.ToString(), w.Name)).ToList();
            var selectedWs = workspaces?.Find(w => Guid.Parse(w.Id).Equals(wizardState.Connect.WorkspaceId));
            // Holds the selected workspace's Guid, not a model id; it keys appState.Models, and is
            // Guid.Empty when no workspace matches.
            var modelId = selectedWs == null ? Guid.Empty : Guid.Parse(selectedWs.Id);

            var models = appState.Models.ContainsKey(modelId)
                ? appState.Models[modelId].Select(w => new ItemModel(w.Id.ToString(), w.Name)).ToList()
                : new List<ItemModel>();

            var modules = appState.Modules;
            var workspaceProp = uiState.workspacesEnabled;

            // If the stored ModelId is not among this workspace's models, selectedModel is null
            // and the module lookup below uses Guid.Empty.
            var selectedModel = models.Find(w => Guid.Parse(w.Id).Equals(wizardState.Connect.ModelId));
            var selectedModelId = selectedModel == null ? Guid.Empty : Guid.Parse(selectedModel.Id);

            var moduleProp = uiState.modelsEnabled && wizardState.Connect.WorkspaceId != Guid.Empty;

            var moduleList =
                modules.ContainsKey(selectedModelId)
                    ? modules[selectedModelId].Select(w => new ModuleItemModel(w.Id.ToString(), w.Name, w.CellCount)).ToList()
                    : new List<ModuleItemModel>();
            // Module ids are parsed back to long; after a reset ModuleId is -1, so no module is
            // selected.
            var selectedModule = moduleList.Find(w => long.Parse(w.Id).Equals(wizardState.Connect.ModuleId));

            var modulesProp = uiState.modulesEnabled;

            var filterModels = uiState.wizardUI?.FilterModels;
            var filterModules = uiState.wizardUI?.FilterModules;

            // Filtering runs after the selections are resolved, so a selected item can be missing
            // from the filtered list. Matching is a case-insensitive substring test: filter "fin"
            // keeps "Q1 Finance". PLINQ without AsOrdered does not promise the original order.
            models = string.IsNullOrEmpty(filterModels) ? models : models
                .AsParallel()
                .Where(s => s.Name.ToLowerInvariant().Contains(filterModels.ToLowerInvariant())).ToList();
            moduleList = string.IsNullOrEmpty(filterModules) ? moduleList : moduleList?
                .AsParallel()
                .Where(s => s.Name.ToLowerInvariant().Contains(filterModules.ToLowerInvariant())).ToList();

            return new ConnectViewModel(
                workspaces,
                workspaceProp,
                selectedWs,
                models,
                moduleProp,
                selectedModel,
                moduleList,
                modulesProp,
                selectedModule,
                state.Wizard.Connect.Name,
                filterModels,
                filterModules,
                state.Ui.ShowWorkspaceSpinner,
                state.Ui.ShowModelSpinner,
                state.Ui.ShowModuleSpinner,
                state.Wizard.Connect.StartingCell
            );
        };

        public static Selector<ConnectState, bool> ConnectPageSelector = state =>
        {
            //Only the module is needing to be checked because if a module has not been selected, the model and/or workspace would need to be chosen
            var selectedModuleId = state.ModuleId;
            // For example, a name with ModuleId -1 after a workspace change gives false, while any
            // positive module id with a non-empty name gives true.
            if (selectedModuleId != null && selectedModuleId > 0 && !string.IsNullOrEmpty(state.Name))
                return true;
            return false;
        };
    }
}
