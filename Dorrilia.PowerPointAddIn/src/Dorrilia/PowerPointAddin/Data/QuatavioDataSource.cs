/*
 * Reads metadata through the Quatavio repositories and serves it to the add-in, each item in a
 * blocking form and an async form. Repositories that stream items are collected into lists by All.
 * Each blocking form waits on the async one with .Result. View data is fetched in two steps:
 * GetViewQueryId starts a server query and polls it until it finishes, and GetViewData then reads
 * that query's cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.Office.AddIn.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using ConnectionHelper = Dorrilia.Plugins.Business.ConnectionHelper;

namespace Dorrilia.PowerPointAddIn.Data
{
    /// <summary>The add-in's data source: reads workspaces, models, modules, dimensions, line items and views through the Quatavio repositories.</summary>
    public class QuatavioDataSource : IDorriliaDataSource
    {
        /// <summary>
        /// Caps the wait in GetViewQueryId: 600 polls spaced 500 ms apart come to about 300
        /// seconds, plus the time the requests take.
        /// </summary>
        private const int MaxStatusPolls = 600;
        private readonly IWorkspaceRepository _workspaces;
        private readonly IModelRepository _models;
        private readonly IModuleRepository _modules;
        private readonly ILineItemRepository _lineItems;
        private readonly IDimensionRepository _dimensions;
        private readonly IDimensionMemberRepository _members;
        private readonly IViewRepository _views;

        public QuatavioDataSource(IWorkspaceRepository workspaces, IModelRepository models, IModuleRepository modules, ILineItemRepository lineItems,
            IDimensionRepository dimensions, IDimensionMemberRepository members, IViewRepository views)
        {
            _workspaces = workspaces;
            _models = models;
            _modules = modules;
            _lineItems = lineItems;
            _dimensions = dimensions;
            _members = members;
            _views = views;
        }

        /// <summary>
        /// Gathers every item the observable emits until it completes into one list. The task ends
        /// only after completion, and the token can cancel the wait.
        /// </summary>
        private static Task<IList<T>> All<T>(IObservable<T> source, CancellationToken ct) => source.ToList().ToTask(ct);

        /// <summary>
        /// The blocking forms wait on the async call with .Result, so failures surface wrapped in
        /// an AggregateException.
        /// </summary>
        public IList<Workspace> GetWorkspaces(CancellationToken ct) => GetWorkspacesAsync(ct).Result;
        public Task<IList<Workspace>> GetWorkspacesAsync(CancellationToken ct) => All(_workspaces.Read(ct), ct);
        public IList<Model> GetModels(Guid workspaceId, CancellationToken ct) => GetModelsAsync(workspaceId, ct).Result;
        public Task<IList<Model>> GetModelsAsync(Guid workspaceId, CancellationToken ct) => All(_models.Read(workspaceId, ct), ct);
        public IList<Module> GetModules(Guid workspaceId, Guid modelId, CancellationToken ct) => GetModulesAsync(workspaceId, modelId, ct).Result;
        public Task<IList<Module>> GetModulesAsync(Guid workspaceId, Guid modelId, CancellationToken ct) => All(_modules.Read(workspaceId, modelId, ct), ct);
        public Module GetModule(Guid workspaceId, Guid modelId, long moduleId, CancellationToken ct) => GetModuleAsync(workspaceId, modelId, moduleId, ct).Result;
        /// <summary>
        /// A single module is read straight from its repository task, without going through All.
        /// </summary>
        public Task<Module> GetModuleAsync(Guid workspaceId, Guid modelId, long moduleId, CancellationToken ct) => _modules.Read(workspaceId, modelId, moduleId, ct);
        public IList<LineItem> GetLineItems(Guid workspaceId, Guid modelId, long moduleId, CancellationToken ct) => GetLineItemsAsync(workspaceId, modelId, moduleId, ct).Result;
        public Task<IList<LineItem>> GetLineItemsAsync(Guid workspaceId, Guid modelId, long moduleId, CancellationToken ct) => All(_lineItems.Read(workspaceId, modelId, moduleId, ct), ct);
        /// <summary>
        /// Passes the repository's result straight through; this method has no blocking form.
        /// </summary>
        public Task<bool> ForceModuleMetadataRefresh(Guid workspaceId, Guid modelId, long moduleId, CancellationToken ct) => _modules.ForceMetadataRefresh(workspaceId, modelId, moduleId, ct);
        public IList<Dimension> GetDimensions(Guid workspaceId, Guid modelId, long moduleId, CancellationToken ct) => GetDimensionsAsync(workspaceId, modelId, moduleId, ct).Result;
        public Task<IList<Dimension>> GetDimensionsAsync(Guid workspaceId, Guid modelId, long moduleId, CancellationToken ct) => All(_dimensions.Read(workspaceId, modelId, moduleId, ct), ct);
        public IList<DimensionMember> GetDimensionMembers(Guid workspaceId, Guid modelId, long moduleId, long dimensionId, CancellationToken ct) => GetDimensionMembersAsync(workspaceId, modelId, moduleId, dimensionId, ct).Result;
        public Task<IList<DimensionMember>> GetDimensionMembersAsync(Guid workspaceId, Guid modelId, long moduleId, long dimensionId, CancellationToken ct) => All(_members.Read(workspaceId, modelId, moduleId, dimensionId, ct), ct);

        /// <summary>The module's dimensions with their members, plus its line items under the module.</summary>
        public async Task<Dictionary<IPivotable, IList<IDimensionMetaData>>> GetDimensionsAndMembersAsync(Guid workspaceId, Guid modelId, long moduleId, CancellationToken ct)
        {
            var module = await GetModuleAsync(workspaceId, modelId, moduleId, ct);
            // Passes 0 as the view id and an empty page selection, so the helper works from the
            // module alone. The token source is linked, so cancelling ct also cancels the helper.
            return await ConnectionHelper.GetDimensionsAndMembersAsync(workspaceId, modelId, moduleId, module, 0, new long[0], _dimensions, _members, _lineItems, CancellationTokenSource.CreateLinkedTokenSource(ct));
        }

        public Dictionary<IPivotable, IList<IDimensionMetaData>> GetDimensionsAndMembers(Guid workspaceID, Guid modelID, long moduleID, CancellationToken ct) => GetDimensionsAndMembersAsync(workspaceID, modelID, moduleID, ct).Result;

        /// <summary>The dimensions and members a view shows under the given page selection.</summary>
        public async Task<Dictionary<IPivotable, IList<IDimensionMetaData>>> GetDimensionsAndMembersAsync(Guid workspaceId, Guid modelId, long moduleId, long viewId, long[] pageMembers, CancellationToken ct)
        {
            var module = await GetModuleAsync(workspaceId, modelId, moduleId, ct);
            // A null page selection is replaced by an empty array before the view id and pages are
            // passed to the helper.
            return await ConnectionHelper.GetDimensionsAndMembersAsync(workspaceId, modelId, 0, module, viewId, pageMembers ?? new long[0], _dimensions, _members, _lineItems, CancellationTokenSource.CreateLinkedTokenSource(ct));
        }

        public Dictionary<IPivotable, IList<IDimensionMetaData>> GetDimensionsAndMembers(Guid workspaceID, Guid modelID, long moduleID, long viewId, long[] pageMembers, CancellationToken ct) => GetDimensionsAndMembersAsync(workspaceID, modelID, moduleID, viewId, pageMembers, ct).Result;

        public ViewDefinition GetViewDefinition(Guid workspaceID, Guid modelID, long moduleID, long viewID, IEnumerable<long> selectedPageMemberIds, CancellationToken ct) => GetViewDefinitionAsync(workspaceID, modelID, moduleID, viewID, selectedPageMemberIds, ct).Result;
        public Task<ViewDefinition> GetViewDefinitionAsync(Guid workspaceID, Guid modelID, long moduleID, long viewID, IEnumerable<long> selectedPageMemberIds, CancellationToken ct) => _views.Read(workspaceID, modelID, moduleID, viewID, selectedPageMemberIds, ct);
        public ViewDefinition GetViewInfo(Guid workspaceID, Guid modelID, long moduleID, long viewID, CancellationToken ct) => GetViewInfoAsync(workspaceID, modelID, moduleID, viewID, ct).Result;
        /// <summary>
        /// Reads the view's info with no page selection, whereas GetViewDefinition passes the
        /// chosen page members.
        /// </summary>
        public Task<ViewDefinition> GetViewInfoAsync(Guid workspaceID, Guid modelID, long moduleID, long viewID, CancellationToken ct) => _views.GetInfo(workspaceID, modelID, moduleID, viewID, null, ct);
        public ViewDefinition GetView(Guid workspaceId, Guid modelId, long moduleId, long viewId, CancellationToken ct) => GetViewAsync(workspaceId, modelId, moduleId, viewId, ct).Result;
        public Task<ViewDefinition> GetViewAsync(Guid workspaceId, Guid modelId, long moduleId, long viewId, CancellationToken ct) => _views.Read(workspaceId, modelId, moduleId, viewId, null, ct);

        /// <summary>
        /// Collects every cell of a query started earlier by GetViewQueryId, identified by
        /// viewQueryId.
        /// </summary>
        public IList<CellData> GetViewData(Guid workspaceId, Guid modelId, long moduleId, long viewId, Guid viewQueryId, CancellationToken ct) => All(_views.Read(workspaceId, modelId, moduleId, viewId, viewQueryId, 0, null, ct), ct).Result;

        /// <summary>Starts the view query for the pages and definition versions, and waits until the server has finished it.</summary>
        public Guid GetViewQueryId(Guid workspaceId, Guid modelId, long moduleId, long viewId, IEnumerable<long> pageMembers, ViewDefinition viewDef, CancellationToken ct)
        {
            // Each version comes from the given definition, so a null viewDef or a missing axis
            // leaves that field null; the page selection is copied into an array.
            var request = new ViewRequest
            {
                Version = viewDef?.Version,
                RowVersion = viewDef?.Definition?.RowAxis?.Version,
                ColumnVersion = viewDef?.Definition?.ColumnAxis?.Version,
                PagesVersion = viewDef?.Definition?.PageAxis?.Version,
                PageMembersSelected = pageMembers?.ToArray()
            };
            // Blocks until the server accepts the query and returns its id, then reads the first
            // status.
            var queryId = _views.Query(workspaceId, modelId, moduleId, viewId, pageMembers, request, ct).Result;
            var status = _views.GetStatus(workspaceId, modelId, moduleId, viewId, queryId, ct).Result;
            // Polling stops on the first null status, the first status that is no longer Waiting,
            // cancellation, or after MaxStatusPolls polls.
            for (var polls = 0; status != null && status.QueryCode == QueryCode.Waiting && !ct.IsCancellationRequested && polls < MaxStatusPolls; polls++)
            {
                Thread.Sleep(500);
                status = _views.GetStatus(workspaceId, modelId, moduleId, viewId, queryId, ct).Result;
            }
            // The id is returned whatever the last status was.
            return queryId;
        }
    }
}
