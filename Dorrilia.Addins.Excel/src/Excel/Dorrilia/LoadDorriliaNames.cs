/*
 * Bundles loaded workspaces, models, modules, modules with line items and dimensions into one
 * action so they can be dispatched together. Equals compares the five parts in order and returns
 * false at the first mismatch.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Addins.Excel.Utils;
using Quatavio.Service.Client.BModel;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Dorrilia
{
    public class LoadDorriliaNames : IAction
    {
        public List<Workspace> Workspaces { get; set; }
        public IDictionary<System.Guid, List<Model>> Models { get; set; }
        public IDictionary<System.Guid, List<Module>> Modules { get; set; }
        /// <summary>
        /// These last two have private setters, so after construction only Workspaces, Models and
        /// Modules can be replaced from outside.
        /// </summary>
        public IDictionary<System.Guid, List<Module>> ModulesAndLineItems { get; private set; }
        public List<Dimension> Dimensions { get; private set; }

        /// <summary>
        /// Models and modules must be concrete Dictionary instances, while modulesAndLineItems
        /// accepts any IDictionary; the constructor neither copies nor null-checks any argument.
        /// </summary>
        public LoadDorriliaNames (List<Workspace> workspaces, Dictionary<System.Guid, List<Model>> models, Dictionary<System.Guid, List<Module>> modules, IDictionary<System.Guid, List<Module>> modulesAndLineItems, List<Dimension> dimensions)
        {
            Workspaces = workspaces;
            Models = models;
            Modules = modules;
            ModulesAndLineItems = modulesAndLineItems;
            Dimensions = dimensions;
        }
     
        public override bool Equals(System.Object obj)
        {
            return Equals(obj as LoadDorriliaNames);
        }

        public bool Equals(LoadDorriliaNames other)
        {
            //Check for null
            if (other is null)
            {
                return false;
            }

            // Workspaces match only as the same list instance or as two nulls.
            if (Workspaces == other.Workspaces || (Workspaces != null && Workspaces.Equals(other.Workspaces)))
            {
                // Each map is checked through DictionaryListComparer.SequenceEquals with its own
                // element type, and all three must pass before dimensions are checked.
                if (DictionaryListComparer<System.Guid, Model>.SequenceEquals(Models, other.Models) && DictionaryListComparer<System.Guid, Module>.SequenceEquals(Modules, other.Modules) && DictionaryListComparer<System.Guid, Module>.SequenceEquals(ModulesAndLineItems, other.ModulesAndLineItems))
                {
                    // Dimensions are compared item by item, in order.
                    return Dimensions == other.Dimensions || (Dimensions != null && Dimensions.SequenceEqual(other.Dimensions)) ? true : false;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
} 
