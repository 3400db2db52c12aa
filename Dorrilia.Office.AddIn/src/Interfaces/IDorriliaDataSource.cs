/*
 * Reads workspaces, models, modules, line items, dimensions, members and views, going down the
 * hierarchy by workspace, model and module ids. Most calls come as a blocking and a Task-returning
 * pair, and every call takes a CancellationToken.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Office.AddIn.Interfaces
{
    public interface IDorriliaDataSource
    {
        IList<Workspace> GetWorkspaces(CancellationToken ct);

        Task<IList<Workspace>> GetWorkspacesAsync(CancellationToken ct);

        IList<Model> GetModels(Guid workspaceId, CancellationToken ct);

        Task<IList<Model>> GetModelsAsync(Guid workspaceId, CancellationToken ct);

        IList<Module> GetModules(Guid workspaceId, Guid modelId, CancellationToken ct);

        Task<IList<Module>> GetModulesAsync(Guid workspaceId, Guid modelId, CancellationToken ct);

        Module GetModule(Guid workspaceId, Guid modelId, long moduleId, CancellationToken ct);

        Task<Module> GetModuleAsync(Guid workspaceId, Guid modelId, long moduleId, CancellationToken ct);

        IList<LineItem> GetLineItems(Guid workspaceId, Guid modelId, long moduleId, CancellationToken ct);

        Task<IList<LineItem>> GetLineItemsAsync(Guid workspaceId, Guid modelId, long moduleId, CancellationToken ct);

        /// <summary>
        /// Only a Task form exists; it returns a bool for the refresh of the module's metadata.
        /// </summary>
        Task<bool> ForceModuleMetadataRefresh(Guid workspaceId, Guid modelId, long moduleId, CancellationToken ct);

        IList<Dimension> GetDimensions(Guid workspaceId, Guid modelId, long moduleId, CancellationToken ct);

        Task<IList<Dimension>> GetDimensionsAsync(Guid workspaceId, Guid modelId, long moduleId, CancellationToken ct);

        IList<DimensionMember> GetDimensionMembers(Guid workspaceId, Guid modelId, long moduleId, long dimensionId, CancellationToken ct);

        Task<IList<DimensionMember>> GetDimensionMembersAsync(Guid workspaceId, Guid modelId, long moduleId, long dimensionId, CancellationToken ct);

        /// <summary>
        /// Maps each pivotable dimension of the module to its list of member metadata.
        /// </summary>
        Task<Dictionary<IPivotable, IList<IDimensionMetaData>>> GetDimensionsAndMembersAsync(Guid workspaceId, Guid modelId, long moduleId, CancellationToken ct);

        Dictionary<IPivotable, IList<IDimensionMetaData>> GetDimensionsAndMembers(Guid workspaceID, Guid modelID, long moduleID, CancellationToken ct);

        /// <summary>
        /// Returns the same kind of map, narrowed by a view id and an array of page member ids.
        /// </summary>
        Task<Dictionary<IPivotable, IList<IDimensionMetaData>>> GetDimensionsAndMembersAsync(Guid workspaceId, Guid modelId, long moduleId, long viewId, long[] pageMembers, CancellationToken ct);

        Dictionary<IPivotable, IList<IDimensionMetaData>> GetDimensionsAndMembers(Guid workspaceID, Guid modelID, long moduleID, long viewId, long[] pageMembers, CancellationToken ct);

        /// <summary>
        /// Takes the chosen page member ids, which GetViewInfo and GetView do not.
        /// </summary>
        ViewDefinition GetViewDefinition(Guid workspaceID, Guid modelID, long moduleID, long viewID, IEnumerable<long> selectedPageMemberIds, CancellationToken ct);
        
        Task<ViewDefinition> GetViewDefinitionAsync(Guid workspaceID, Guid modelID, long moduleID, long viewID, IEnumerable<long> selectedPageMemberIds, CancellationToken ct);

        ViewDefinition GetViewInfo(Guid workspaceID, Guid modelID, long moduleID, long viewID, CancellationToken ct);

        Task<ViewDefinition> GetViewInfoAsync(Guid workspaceID, Guid modelID, long moduleID, long viewID, CancellationToken ct);

        ViewDefinition GetView(Guid workspaceId, Guid modelId, long moduleId, long viewId, CancellationToken ct);
        
        Task<ViewDefinition> GetViewAsync(Guid workspaceId, Guid modelId, long moduleId, long viewId, CancellationToken ct);


        /// <summary>
        /// Has no async form; reads cells for a view query id of the kind GetViewQueryId returns.
        /// </summary>
        IList<CellData> GetViewData(Guid workspaceId, Guid modelId, long moduleId, long viewId, Guid viewQueryId, CancellationToken ct);
        
        /// <summary>
        /// Combines page member ids with a ViewDefinition, such as one from GetViewDefinition, into
        /// the query id that GetViewData reads with.
        /// </summary>
        Guid GetViewQueryId(Guid workspaceId, Guid modelId, long moduleId, long viewId, IEnumerable<long> pageMembers, ViewDefinition viewDef, CancellationToken ct);
    }
}
