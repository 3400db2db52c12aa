/*
 * Exposes an IDorriliaDataSource through the add-in's IService API. It wraps data-source records
 * as API objects: customers, workspaces, models, modules and views. View definitions and cell data
 * are passed through from the data source. GetWorkspaces rebuilds a map from customer to
 * workspaces. GetCustomers, GetCustomerModels and GetModelMap read that map, so it must be filled
 * first; GetCustomers fills it itself when it is empty. Cell data is always fetched in two steps:
 * get a query id from the data source, then request the data with that id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Dorrilia.CoreLib.Collections.Generic;
using Dorrilia.Office.Api.Common;
using Dorrilia.Office.BusinessLibrary;
using Dorrilia.Office.AddIn.Interfaces;
using Dorrilia.Office.BusinessLibrary.Data.Services;
using Dorrilia.Plugins.Data.Models;
using Customer = Dorrilia.Office.Api.Common.Customer;
using User = Dorrilia.Office.Api.Common.User;
using Workspace = Dorrilia.Office.Api.Common.Workspace;
using Model = Dorrilia.Office.Api.Common.Model;
using Module = Dorrilia.Office.Api.Common.Module;
using View = Dorrilia.Office.Api.Common.View;
using DataModels = Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Office.AddIn.Classes
{
    public class QUATAVIOService : IService
    {
        /// <summary>
        /// Every lookup in this class goes to this data source; the constructor sets it and nothing
        /// replaces it.
        /// </summary>
        private IDorriliaDataSource _dataSource;

        /// <summary>
        /// Groups the data source's workspaces by customer. Only GetWorkspaces replaces this map,
        /// and only when the data source returns at least one workspace. The readers scan entries
        /// by customer ID and do not look up keys directly.
        /// </summary>
        private Dictionary<DataModels.Customer, List<DataModels.Workspace>> _custToWrkSpcDic =
            new Dictionary<DataModels.Customer, List<DataModels.Workspace>>();

        /// <summary>
        ///     Construct the data service.
        /// </summary>
        /// <param name="dataSource">Data source the service reads from.</param>
        public QUATAVIOService(IDorriliaDataSource dataSource)
        {
            _dataSource = dataSource;
        }

        /// <summary>
        ///     Close this service.
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// Gathers models from every workspace of one customer, asking the data source once per
        /// workspace.
        /// </summary>
        public List<ModelCustomer> GetCustomerModels(Guid customerId)
        {
            // This relies on the customer map that GetWorkspaces fills. Before that it is empty
            // and an empty list comes back. A customer key that is not a Guid never matches.
            var workspaceList = _custToWrkSpcDic.FirstOrDefault(x => Guid.TryParse(x.Key.ID, out var keyId) && keyId == customerId).Value;
            if (workspaceList == null)
                return new List<ModelCustomer>();

            var modelCustomerList = new List<ModelCustomer>();

            foreach (var workspace in workspaceList)
            {
                var modelList = _dataSource.GetModels(workspace.ID, CancellationToken.None).ToList();

                foreach (var model in modelList)
                {
                    // Each model is listed once, tied to the first workspace it was found in. A
                    // model shared by two of the customer's workspaces yields one entry.
                    if (modelCustomerList.FirstOrDefault(x => x.ModelId == model.ID) == null)
                    {
                        modelCustomerList.Add(new ModelCustomer(this, workspace.ID.ToString(), model.ID.ToString(),
                            model.Name, customerId.ToString()));
                    }
                }
            }

            return modelCustomerList;
        }

        /// <summary>
        ///     Get all the Customers
        /// </summary>
        /// <returns>A list of Customers</returns>
        public List<Customer> GetCustomers()
        {
            // A null or empty map makes this call fill it first. If the data source returns no
            // workspaces, the map stays empty and the result is an empty list.
            if (!_custToWrkSpcDic?.Any() ?? true)
                GetWorkspaces();

            // Customers are built from the map's keys and sorted by name. This includes the
            // "Unknown" entry whenever some workspace had no customer.
            return _custToWrkSpcDic?.Keys.Select(c => new Customer(this, c.ID, c.Name))
                                 .OrderBy(c => c.Name)
                                 .ToList();
        }

        /// <summary>
        /// Works like GetCustomerModels but across all customers, tagging each model with its map
        /// key's ID. Because models are de-duplicated across the whole map, a model reached under
        /// two customers is listed only under the first.
        /// </summary>
        public List<ModelCustomer> GetModelMap()
        {
            if (_custToWrkSpcDic.Values == null)
                return new List<ModelCustomer>();

            var modelCustomerList = new List<ModelCustomer>();

            foreach (var customerWorkspaces in _custToWrkSpcDic)
                foreach (var workspace in customerWorkspaces.Value)
                {
                    var modelList = _dataSource.GetModels(workspace.ID, CancellationToken.None).ToList();

                    foreach (var model in modelList)
                    {
                        if (modelCustomerList.FirstOrDefault(x => x.ModelId == model.ID) == null)
                        {
                            modelCustomerList.Add(new ModelCustomer(this, workspace.ID.ToString(), model.ID.ToString(),
                                model.Name, customerWorkspaces.Key.ID));
                        }
                    }
                }

            return modelCustomerList;
        }

        /// <summary>
        ///     Get the path.
        /// </summary>
        [Obsolete]
        public string GetPath()
        {
            return "quatavio path";
        }

        /// <summary>
        ///     Get the service proxy location.
        /// </summary>
        /// <returns>URL for the service proxy.</returns>
        public Uri GetServiceLocation()
        {
            // Returns a fixed location; SetProxyLocation below does not change it.
            return new Uri("http://www.vendor.example");
        }

        /// <summary>
        ///     Get the user information
        /// </summary>
        /// <returns>User context with user information</returns>
        public User GetUser()
        {
            return new User(this);
        }

        /// <summary>
        /// Resolves a view request into a View linked to its module, model and workspace, with the
        /// workspace's customer attached. Returns null when the workspace or customer cannot be
        /// found.
        /// </summary>
        public View GetView(IViewRequest request)
        {
            var cancellationSource = new CancellationTokenSource();
            var viewDefinition = _dataSource.GetView(new Guid(request.WorkspaceId), new Guid(request.ModelId), Convert.ToInt64(request.ModuleId),
                                                     Convert.ToInt64(request.ViewId), cancellationSource.Token);

            if (cancellationSource.IsCancellationRequested)
                return null;

            // GetWorkspace refreshes the customer map through GetWorkspaces. So GetCustomers on
            // the next line reads fresh data, and fetches again only if the map is still empty.
            var workspace = GetWorkspace(Guid.Parse(request.WorkspaceId));
            var customer = GetCustomers().SingleOrDefault(a => a.Id == Guid.Parse(request.CustomerId));

            if (workspace == null || customer == null)
            {
                return null;
            }

            workspace.Customer = new Customer(this, customer.Id, customer.Name);
            // The model is matched by comparing string forms of the ID with request.ModelId.
            var modelTmp = _dataSource.GetModels(new Guid(request.WorkspaceId), cancellationSource.Token).FirstOrDefault(m => m.ID.ToString() == request.ModelId);
            var model = new Model(workspace, modelTmp.ID.ToString(), modelTmp.Name);
            var moduleTmp = _dataSource.GetModule(new Guid(request.WorkspaceId), modelTmp.ID, Convert.ToInt64(request.ModuleId), cancellationSource.Token);
            var module = new Module(model, request.ModuleId, moduleTmp.Name);

            return new View(model, module, viewDefinition.ID, viewDefinition.Name);
        }

        /// <summary>
        /// Accessibility means only that the data source returns a non-null definition for the
        /// view. Any exception from the data source propagates to the caller.
        /// </summary>
        public bool IsViewAccessible(IViewRequest request)
        {
            var cancellationSource = new CancellationTokenSource();
            var viewDefinition = _dataSource.GetView(new Guid(request.WorkspaceId), new Guid(request.ModelId), Convert.ToInt64(request.ModuleId),
                                                     Convert.ToInt64(request.ViewId), cancellationSource.Token);

            return viewDefinition != null ? true : false;
        }

        protected void CheckInitialized()
        {
        }

        /// <summary>
        /// Each call fetches the full workspace list from the data source. As a side effect, that
        /// fetch rebuilds the customer map.
        /// </summary>
        public Workspace GetWorkspace(Guid workspaceId)
        {
            CheckInitialized();

            return GetWorkspaces().FirstOrDefault(x => x.Id == workspaceId);
        }

        /// <summary>
        ///     Get the list of Workspaces.
        /// </summary>
        /// <returns>A list of Workspaces</returns>
        public List<Workspace> GetWorkspaces()
        {
            var workspaceList = _dataSource.GetWorkspaces(CancellationToken.None);
            // Workspaces whose Customer is null are grouped under this placeholder.
            var unknownCustomer = new DataModels.Customer() { ID = Guid.Empty.ToString(), Name = "Unknown" };

            // When the result is empty, the old map is kept, so earlier customers stay visible.
            if (workspaceList?.Any() ?? false)
            {
                // The comparer groups customers by ID alone, so separate objects with the same ID
                // form one group, keyed by the first object seen. Example: workspaces A (customer
                // ID 1), B (no customer) and C (another object with ID 1) give {1: [A, C],
                // Unknown: [B]}.
                _custToWrkSpcDic = workspaceList.GroupBy(w => w.Customer ?? unknownCustomer, new DelegateComparer<DataModels.Customer, string>(x => x.ID))
                    .ToDictionary(x => x.Key, x => x.ToList());
            }
           
            return workspaceList.Select(wksp => new Workspace(this, wksp.ID.ToString(), wksp.Name))
                                 .OrderBy(x => x.Name)
                                 .ToList();
        }

        public List<Module> GetModules(Guid workspaceId, Model model)
        {
            // Modules are sorted by name; views in GetViews keep the data source's order.
            return _dataSource.GetModules(workspaceId, model.Id, CancellationToken.None).Select(m => new Module(model, m.ID, m.Name))
                              .OrderBy(x => x.Name)
                              .ToList();
        }

        public List<View> GetViews(Guid workspaceId, Guid modelId, Module module)
        {
            // Views come from the module's own Views collection, so getting them takes one module
            // fetch.
            return _dataSource.GetModule(workspaceId, modelId, module.Id, CancellationToken.None).Views.Select(v => new View(module.Model, module, v.ID.ToString(), v.Name))
                              .ToList();
        }

        public bool HasCasTicket()
        {
            return false;
        }

        public void SetProxyLocation(Uri proxyLocation)
        {
        }

        public ViewDefinition GetViewDefinition(Guid workspaceId, Guid modelId, long moduleId, long viewId, IEnumerable<long> selectedPageMemberIds, CancellationToken cancellationToken)
        {
            return _dataSource.GetViewDefinition(workspaceId, modelId, moduleId, viewId, selectedPageMemberIds, cancellationToken);
        }

        /// <summary>
        /// Fetches the definition with its default pages and asks the callback which pages to use.
        /// It then fetches cell data for that selection and returns the definition actually used
        /// together with the data.
        /// </summary>
        public Tuple<ViewDefinition, IList<CellData>> GetViewDefinitionAndResult(Guid workspaceId, Guid modelId,
            long moduleId, long viewId, Func<ViewDefinition, IEnumerable<long>> getSelectedPages, CancellationToken cancellationToken)
        {
            var viewDefinition = _dataSource.GetViewDefinition(workspaceId, modelId, moduleId, viewId, null, cancellationToken);
            var selectedPages = viewDefinition;

            var selectedPageIds = getSelectedPages(viewDefinition);

            var comparer = new LongArrayComparer();
            // A second fetch happens only when the chosen IDs differ, in order, from the default
            // selected members. Example: defaults [10, 20] with choice [10, 20] reuse the first
            // definition; choice [10, 30] or [20, 10] triggers a refetch.
            if (!viewDefinition.Definition.PageAxis.Pages.Select(x => x.SelectedDimensionMemberID).ToList()
                    .SequenceEqual(selectedPageIds))
            {
                selectedPages = _dataSource.GetViewDefinition(workspaceId, modelId, moduleId, viewId, selectedPageIds, cancellationToken);
            }
            
            var queryId = _dataSource.GetViewQueryId(workspaceId, modelId, moduleId, viewId, selectedPageIds, selectedPages, cancellationToken);
            var cellData = _dataSource.GetViewData(workspaceId, modelId, moduleId, viewId, queryId, cancellationToken);
            return new Tuple<ViewDefinition, IList<CellData>>(selectedPages, cellData);
        }

        public Dictionary<long, (Dimension dimension, List<IDimensionMetaData> members)> GetDimensionsAndMembers(
            Guid workspaceId, Guid modelId, long moduleId,  CancellationToken cancellationToken)
        {
            // Makes one GetDimensionMembers call per dimension. ToDictionary throws
            // ArgumentException if two dimensions share an ID.
            var result = _dataSource.GetDimensions(workspaceId, modelId, moduleId, cancellationToken).ToDictionary(x => x.ID,
                x => (x, _dataSource
                    .GetDimensionMembers(workspaceId, modelId, moduleId, x.ID, cancellationToken).Cast<IDimensionMetaData>().ToList()));

            var lineItems = _dataSource.GetLineItems(workspaceId, modelId, moduleId, cancellationToken);
            if (lineItems != null)
            {
                var lineItemMembers = lineItems.Cast<IDimensionMetaData>().ToList();
                // Line items go in under the module ID with a default dimension value. Add throws
                // if a dimension already uses that same ID.
                result.Add(moduleId, (default, lineItemMembers));
            }

            return result;
        }

        public IList<CellData> GetViewData(GetViewSpecificPagesRequest request, ViewDefinition viewDef, CancellationToken token)
        {
            // Parse throws FormatException when a request ID is malformed, before any data-source
            // call.
            var workspaceId = Guid.Parse(request.WorkspaceId);
            var modelId = Guid.Parse(request.ModelId);
            var moduleId = long.Parse(request.ModuleId);
            var viewId = long.Parse(request.ViewId);

            // The query id ties the requested pages to this view definition; GetViewData below
            // needs it to return the matching cells.
            var queryId = _dataSource.GetViewQueryId(
                workspaceId, 
                modelId, 
                moduleId,
                viewId, 
                request.RequestedPageIds, 
                viewDef, 
                token);
            return _dataSource.GetViewData(
                workspaceId, 
                modelId, 
                moduleId,
                viewId, 
                queryId, 
                token);
        }
    }
}
