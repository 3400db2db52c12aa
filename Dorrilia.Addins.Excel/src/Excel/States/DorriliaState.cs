using System;
using System.Collections.Generic;
using System.Linq;
using Quatavio.Service.Client.BModel;
using Module = Quatavio.Service.Client.BModel.Module;

namespace Dorrilia.Addins.Excel.States
{
    /// <summary>
    /// Metadata read from the server: workspaces, models per workspace, modules per model (with and
    /// without line items) and the dimensions of the module in the wizard.
    /// </summary>
    public class DorriliaState
    {
        public DorriliaState(List<Workspace> workspaces, Dictionary<Guid, List<Model>> models, Dictionary<Guid, List<Module>> modules,
            Dictionary<Guid, List<Module>> modulesAndLineItems, List<Dimension> dimensions)
        {
            Workspaces = workspaces;
            Models = models;
            Modules = modules;
            ModulesAndLineItems = modulesAndLineItems;
            Dimensions = dimensions;
        }

        /// <summary>
        /// A copy whose dictionaries and lists can be changed without touching the previous state.
        /// </summary>
        public DorriliaState(DorriliaState previous, List<Workspace> workspaces = null, List<Dimension> dimensions = null)
            : this(workspaces ?? previous.Workspaces,
                new Dictionary<Guid, List<Model>>(previous.Models),
                new Dictionary<Guid, List<Module>>(previous.Modules),
                previous.ModulesAndLineItems.ToDictionary(p => p.Key, p => new List<Module>(p.Value)),
                dimensions ?? previous.Dimensions)
        {
        }

        public List<Workspace> Workspaces { get; }
        public Dictionary<Guid, List<Model>> Models { get; }
        public Dictionary<Guid, List<Module>> Modules { get; }
        public Dictionary<Guid, List<Module>> ModulesAndLineItems { get; }
        public List<Dimension> Dimensions { get; }

        public Model GetModel(Guid workspaceId, Guid modelId)
        {
            return Models.TryGetValue(workspaceId, out var models) ? models?.FirstOrDefault(m => m.Id == modelId) : null;
        }

        public Module GetModuleWithLineItems(Guid modelId, long moduleId)
        {
            return ModulesAndLineItems.TryGetValue(modelId, out var modules) ? modules?.FirstOrDefault(m => m.Id == moduleId) : null;
        }
    }
}
