/*
 * Immutable state of the wizard's connect page. The first constructor builds it from values, with
 * defaults for an empty page; the second derives a new state from a previous one and a changes
 * object.
 */
using System;
using System.Collections.Generic;
using Dorrilia.Addins.Excel.States;

namespace Dorrilia.Addins.Excel.Connection.Wizard.Connect
{
    /// <summary>
    /// The connect page: connection name, chosen workspace, model and module (-1 when none) and the
    /// cell the connection starts at.
    /// </summary>
    public class ConnectState
    {
        /// <summary>
        /// With no arguments: empty name and module name, Guid.Empty for the workspace and model,
        /// module -1 and no starting cell.
        /// </summary>
        public ConnectState(string name = "", Guid workspaceId = default, Guid modelId = default, long? moduleId = -1,
            string moduleName = "", List<string> startingCell = null)
        {
            Name = name;
            WorkspaceId = workspaceId;
            ModelId = modelId;
            ModuleId = moduleId;
            ModuleName = moduleName;
            StartingCell = startingCell;
        }

        /// <summary>
        /// Reads every property of previous, so previous must not be null; each pick is keyed by
        /// the property's own name.
        /// </summary>
        public ConnectState(ConnectState previous, object changes) : this(
            StateChanges.Pick(changes, nameof(Name), previous.Name),
            StateChanges.Pick(changes, nameof(WorkspaceId), previous.WorkspaceId),
            StateChanges.Pick(changes, nameof(ModelId), previous.ModelId),
            StateChanges.Pick(changes, nameof(ModuleId), previous.ModuleId),
            StateChanges.Pick(changes, nameof(ModuleName), previous.ModuleName),
            StateChanges.Pick(changes, nameof(StartingCell), previous.StartingCell))
        {
        }

        public string Name { get; }
        public Guid WorkspaceId { get; }
        public Guid ModelId { get; }
        public long? ModuleId { get; }
        public string ModuleName { get; }
        public List<string> StartingCell { get; }
    }
}
