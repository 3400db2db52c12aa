/*
 * Read-only snapshot handed to the connect page. For each of the three lists it carries the items,
 * whether the list may be used and the current pick, plus the connection name, the two filter
 * texts, a spinner flag per list and the starting cell. Values are stored as given, with no
 * checks.
 */
using System.Collections.Generic;
using Dorrilia.Addins.Excel.Models;

namespace Dorrilia.Addins.Excel.Connection.Wizard.Connect
{
    /// <summary>
    /// What the connect page shows: the workspace, model and module lists (filtered), the picks, and the spinners.
    /// </summary>
    public class ConnectViewModel
    {
        /// <summary>
        /// Arguments come in groups of three per list (items, enabled, selected), then the name and
        /// the two filters, then the spinners in workspace, model, module order, and the starting
        /// cell last.
        /// </summary>
        public ConnectViewModel(List<ItemModel> workspaces, bool workspacesEnabled, ItemModel selectedWorkspace,
            List<ItemModel> models, bool modelsEnabled, ItemModel selectedModel,
            List<ModuleItemModel> modules, bool modulesEnabled, ModuleItemModel selectedModule,
            string name, string filterModels, string filterModules,
            bool worskpaceSpinnerVisible, bool modelSpinnerVisible, bool moduleSpinnerVisible, List<string> startingCell)
        {
            Workspaces = workspaces;
            WorkspacesEnabled = workspacesEnabled;
            SelectedWorkspace = selectedWorkspace;
            Models = models;
            ModelsEnabled = modelsEnabled;
            SelectedModel = selectedModel;
            Modules = modules;
            ModulesEnabled = modulesEnabled;
            SelectedModule = selectedModule;
            Name = name;
            FilterModels = filterModels;
            FilterModules = filterModules;
            WorskpaceSpinnerVisible = worskpaceSpinnerVisible;
            ModelSpinnerVisible = modelSpinnerVisible;
            ModuleSpinnerVisible = moduleSpinnerVisible;
            StartingCell = startingCell;
        }

        /// <summary>
        /// Workspaces and Models use ItemModel, whose Id is text, while Modules use
        /// ModuleItemModel.
        /// </summary>
        public List<ItemModel> Workspaces { get; }
        public bool WorkspacesEnabled { get; }
        public ItemModel SelectedWorkspace { get; }
        public List<ItemModel> Models { get; }
        public bool ModelsEnabled { get; }
        public ItemModel SelectedModel { get; }
        public List<ModuleItemModel> Modules { get; }
        public bool ModulesEnabled { get; }
        public ModuleItemModel SelectedModule { get; }
        public string Name { get; }
        public string FilterModels { get; }
        public string FilterModules { get; }
        public bool WorskpaceSpinnerVisible { get; }
        public bool ModelSpinnerVisible { get; }
        public bool ModuleSpinnerVisible { get; }
        public List<string> StartingCell { get; }
    }
}
