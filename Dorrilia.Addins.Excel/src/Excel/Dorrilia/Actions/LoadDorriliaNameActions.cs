/*
 * Defines the actions dispatched when workspace models, modules, dimensions and module permissions
 * finish loading. Each action is an immutable carrier for the loaded data and the Guid it belongs
 * to. Each class overrides Equals so that two dispatched actions can be compared by their fields.
 * Equals(object) casts with 'as' and passes the result to the typed overload, so null or a
 * different action type gives false. List<T> does not override Equals, so most list fields count
 * as equal only when both hold the same instance or both are null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quatavio.Service.Client.BModel;
using Dorrilia.Addins.Excel.Connection.Wizard.Select.Actions;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Dorrilia.Actions
{
    #region Dimension Completed

    /// <summary>
    /// Carries the regular and the external dimension lists from one load; unlike the other actions
    /// here, it implements ISelectAction.
    /// </summary>
    public class GetDimensionsSuccessAction : ISelectAction
    {
        public List<Dimension> dimensions { get; }
        public List<Dimension> externalDimensions { get; }

        public GetDimensionsSuccessAction(List<Dimension> dimensions, List<Dimension> externalDimensions) {
            this.dimensions = dimensions;
            this.externalDimensions = externalDimensions;
        }
  
        public override bool Equals(System.Object obj)
        {
            return Equals(obj as GetDimensionsSuccessAction);
        }

        public bool Equals(GetDimensionsSuccessAction other)
        {
            //Check for null
            if (other is null)
            {
                return false;
            }

            // Dimensions match only when both refer to the same list or both are null, so two
            // separately built lists with equal items fail at this step.
            if (dimensions == other.dimensions || (dimensions != null && dimensions.Equals(other.dimensions)))
            {
                // External dimensions are compared item by item with SequenceEqual, so order
                // counts and Dimension's own Equals decides: [A,B] against [A,B] passes, but [B,A]
                // against [A,B] does not.
                return (externalDimensions == other.externalDimensions || 
                        (externalDimensions != null && externalDimensions.SequenceEqual(other.externalDimensions))) ? true : false;
            } else
            {
                return false;
            }

        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    #endregion

    #region Models completed.
    /// <summary>
    /// Pairs the models returned for one workspace with that workspace's Guid, so a handler can
    /// store them under the right key.
    /// </summary>
    public class GetModelsSuccessAction : IAction
    {
        public Guid WorkspaceId { get; }
        public List<Model> Models { get; }

        public GetModelsSuccessAction(Guid workspaceId, List<Model> models)
        {
            WorkspaceId = workspaceId;
            Models = models;
        }
        public override bool Equals(System.Object obj)
        {
            return Equals(obj as GetModelsSuccessAction);
        }

        public bool Equals(GetModelsSuccessAction other)
        {
            //Check for null
            if (other is null)
            {
                return false;
            }

            // Guid is a value type, so == already compares its full value, and the Equals call
            // gives the same answer.
            if (WorkspaceId == other.WorkspaceId || WorkspaceId.Equals(other.WorkspaceId))
            {
                // Models follow the same reference rule as dimensions above.
                return Models == other.Models || (Models != null && Models.Equals(other.Models)) ? true : false;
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

    #endregion

    #region Modules Completed

    /// <summary>
    /// Holds one Module fetched under a model id, and its equality relies on Module's own Equals.
    /// </summary>
    public class GetModuleSuccessAction : IAction
    {
        public Guid ModelId { get; }
        public Module Module { get; }

        public GetModuleSuccessAction(Guid modelId, Module module)
        {
            ModelId = modelId;
            Module = module;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as GetModuleSuccessAction);
        }

        public bool Equals(GetModuleSuccessAction other)
        {
            //Check for null
            if (other is null)
            {
                return false;
            }

            if (ModelId == other.ModelId || ModelId.Equals(other.ModelId))
            {
                return Module == other.Module || (Module != null && Module.Equals(other.Module)) ? true : false;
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
    #endregion

    #region GetModulePermission - Completed

    /// <summary>
    /// Equality depends only on the HasAccess flag, so any two instances with the same flag are
    /// equal.
    /// </summary>
    public class ModulePermissionAction : IAction
    {
        public bool HasAccess { get; }

        public ModulePermissionAction(bool hasAccess) {
            HasAccess = hasAccess;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ModulePermissionAction);
        }

        public bool Equals(ModulePermissionAction other)
        {
            //Check for null
            if (other is null)
            {
                return false;
            }

            return HasAccess == other.HasAccess;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
    #endregion

    #region GetModules - completed.

    /// <summary>
    /// Works like GetModelsSuccessAction, but for the module list of one model id, with the lists
    /// matched by reference.
    /// </summary>
    public class GetModulesSuccessAction : IAction 
    {
        public Guid ModelId { get; }
        public List<Module> Modules { get; }

        public GetModulesSuccessAction(Guid modelId, List<Module> modules)
        {
            ModelId = modelId;
            Modules = modules;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as GetModulesSuccessAction);
        }

        public bool Equals(GetModulesSuccessAction other)
        {
            //Check for null
            if (other is null)
            {
                return false;
            }

            if (ModelId == other.ModelId || ModelId.Equals(other.ModelId))
            {
                return Modules == other.Modules || (Modules != null && Modules.Equals(other.Modules)) ? true : false;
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

    #endregion
}
