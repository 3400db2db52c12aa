/*
 * Drives a cascading customer, model, module and view selection for a connection, plus a validated
 * connection name. The Load methods pull customers, workspaces and a model map from
 * LoginState.Service into SelectionDataCache. GetAllCustomerModels builds each customer's models
 * from that cache, while modules and views come from the selected model and module objects.
 * Setting a selection property runs its Handle method, which refills the child lists, calls
 * ViewSelectionReset and may auto-select a single child; choosing a view raises ViewSelected and
 * runs the view validator. The restore methods write the backing fields directly to skip that
 * cascade, and errors are kept per property for INotifyDataErrorInfo and checked by Validate.
 */
using Dorrilia.Office.Api.Common;
using Dorrilia.Office.Api.Common.Exceptions;
using Dorrilia.Office.AddIn.Data;
using Dorrilia.Office.AddIn.UI.WPF.Controls;
using Dorrilia.Office.AddIn.UI.WPF.Entities;
using Dorrilia.Office.AddIn.UI.WPF.Events;
using Dorrilia.Office.AddIn.UI.WPF.Helpers;
using Dorrilia.Office.BusinessLibrary.Security;
using Dorrilia.Office.BusinessLibrary.Security.Authentication;
using Dorrilia.Office.ClientLibrary.Enums;
using Dorrilia.Office.Resources;
using Dorrilia.Office.Utilities;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.PPTX.Modules;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels
{
    public class ViewSelectionViewModel : ViewModelBase, INotifyDataErrorInfo, IDisposable
    {
        /// <summary>
        /// One logger is shared by every instance of the view model.
        /// </summary>
        protected static readonly ILoggingProxy _log = new LoggingFactory<ViewSelectionViewModel>().Create();

        /// <summary>
        /// Carries the three service results out of CollectData's background task. The lists are
        /// held by reference, so the caller receives the same list objects the service returned.
        /// </summary>
        public struct BackgroundWorkerItems
        {
            public BackgroundWorkerItems(List<Customer> newCustomers, List<Workspace> newWorkspaces,
                                         List<ModelCustomer> newModelMap)
            {
                Customers = newCustomers;
                Workspaces = newWorkspaces;
                ModelMap = newModelMap;
            }

            public List<Customer> Customers { get; set; }
            public List<Workspace> Workspaces { get; set; }
            public List<ModelCustomer> ModelMap { get; set; }
        }
        private string _connectionName;
        private bool _isCustomerValid;
        private bool _isModelValid;
        private bool _isModuleValid;
        private View _persistedView;

        /// <summary>
        /// Called after the customer, model or module handlers refresh their lists. When it is
        /// null, no reset happens.
        /// </summary>
        public Action ViewSelectionReset { get; set; }

        /// <summary>
        /// If ConnectionNameChangedValidator is set, any non-blank text it returns becomes the
        /// error. Otherwise only a blank name is an error. The value is stored and announced even
        /// when it is invalid, so the binding keeps what the user typed.
        /// </summary>
        public string ConnectionName
        {
            get { return _connectionName; }
            set
            {
                if (ConnectionNameChangedValidator != null)
                {
                    var error = ConnectionNameChangedValidator(value);
                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        AddError(nameof(ConnectionName), error);
                    }
                    else
                    {
                        RemoveError(nameof(ConnectionName));
                    }
                }
                else if (string.IsNullOrWhiteSpace(value))
                {
                    AddError(nameof(ConnectionName), "Enter a connection name");
                }
                else
                {
                    RemoveError(nameof(ConnectionName));
                }

                _connectionName = value;
                OnPropertyChanged(nameof(ConnectionName));
            }
        }

        public bool IsCustomerValid
        {
            get { return _isCustomerValid; }
            set
            {
                _isCustomerValid = value;
                OnPropertyChanged(nameof(IsCustomerValid));
            }
        }

        public bool IsModelValid
        {
            get { return _isModelValid; }
            set
            {
                _isModelValid = value;
                OnPropertyChanged(nameof(IsModelValid));
            }
        }

        public bool IsModuleValid
        {
            get { return _isModuleValid; }
            set
            {
                _isModuleValid = value;
                OnPropertyChanged(nameof(IsModuleValid));
            }
        }

        /// <summary>
        /// Returns an empty string when nothing is persisted. The module variant reads Module.Id,
        /// so it assumes a persisted view always has a module.
        /// </summary>
        private string PersistedViewId { get { return _persistedView == null ? string.Empty : _persistedView.Id.ToString(); } }
        private string PersistedModuleId { get { return _persistedView == null ? string.Empty : _persistedView.Module.Id.ToString(); } }

        public View PersistedView
        {
            get { return _persistedView; }
            set
            {
                _persistedView = value;
                OnPropertyChanged(nameof(PersistedView));
            }
        }

        private string _targetCell;
        public string TargetCell
        {
            get { return _targetCell; }
            set
            {
                _targetCell = value;
                OnPropertyChanged(nameof(TargetCell));
            }
        }

        private DropdownItem _selectedModel;
        private DropdownItem _selectedModule;
        private DropdownItem _selectedView;

        private List<Customer> _customers;

        private List<DropdownItem> _models;

        private List<DropdownItem> _modules;

        private List<DropdownItem> _views;

        private DorriliaViewObjectDetails _customerInformation;

        private DorriliaViewObjectDetails _modelInformation;

        private DorriliaViewObjectDetails _moduleInformation;

        private DorriliaViewObjectDetails _viewInformation;

        private string _mapViewInstructions;

        private bool _editMode;

        private bool _editModeExcel;

        private Customer _selectedCustomer;

        /// <summary>
        /// Assigning the same customer again returns early, so the lists are not reloaded. The
        /// change is announced before HandleSelectedCustomer runs, so bindings see the new customer
        /// before its lists refresh.
        /// </summary>
        public Customer SelectedCustomer
        {
            get { return _selectedCustomer; }
            set
            {
                if (_selectedCustomer == value)
                {
                    return;
                }
                _selectedCustomer = value;
                OnPropertyChanged(nameof(SelectedCustomer));
                HandleSelectedCustomer();
            }
        }

        /// <summary>
        /// True while any property still has an entry. RemoveError deletes the key rather than
        /// leaving an empty list, so this count stays accurate.
        /// </summary>
        public bool HasErrors => _errors.Count > 0;

        /// <summary>
        /// Empties the dictionary without raising ErrorsChanged for the removed properties.
        /// </summary>
        public void ClearValidationErrors()
        {
            _errors.Clear();
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        /// <summary>
        /// Replaced on every load. GetAllCustomerModels reads ModelMap and Workspaces from it and
        /// may append fetched workspaces to it.
        /// </summary>
        public ViewSelectionData SelectionDataCache;
        public SetViewDelegate SetView;

        public delegate void SetViewDelegate(View selectedView, bool isAllDefault);

        /// <summary>
        /// A null customer clears the model list and selection. PopulateModels is async void, so it
        /// returns at its first await and fills Models later. PopulateModules and PopulateViews run
        /// at once against whatever model and module are still selected.
        /// </summary>
        private void HandleSelectedCustomer()
        {
            if (SelectedCustomer == null)
            {
                Models = null;
                SelectedModel = null;
            }

            PopulateModels();
            PopulateModules();
            PopulateViews();

            if (ViewSelectionReset != null)
            {
                ViewSelectionReset();
            }
        }

        /// <summary>
        /// The reset callback runs before any auto-selection. With exactly one module, assigning
        /// SelectedModule goes through its setter and cascades into HandleSelectedModule, which may
        /// in turn auto-select a single view.
        /// </summary>
        private void HandleSelectedModel()
        {
            if (SelectedModel == null)
            {
                Modules = null;
                SelectedModule = null;
            }

            PopulateModules();
            PopulateViews();

            if (ViewSelectionReset != null)
            {
                ViewSelectionReset();
            }

            if (Modules != null && Modules.Count == 1)
            {
                SelectedModule = Modules.First();
            }
        }

        /// <summary>
        /// Unlike the model handler, the reset callback runs before the views are refreshed here. A
        /// lone view is auto-selected only while a module is selected.
        /// </summary>
        private void HandleSelectedModule()
        {
            if (SelectedModule == null)
            {
                Views = null;
                SelectedView = null;
            }

            if (ViewSelectionReset != null)
            {
                ViewSelectionReset();
            }

            PopulateViews();

            if (SelectedModule != null && Views != null && Views.Count == 1)
            {
                SelectedView = Views.First();
            }
        }

        /// <summary>
        /// The handler runs before OnPropertyChanged, so nested changes such as Modules and
        /// SelectedModule are announced before SelectedModel itself.
        /// </summary>
        public DropdownItem SelectedModel
        {
            get { return _selectedModel; }
            set
            {
                if (_selectedModel == value)
                {
                    return;
                }
                _selectedModel = value;
                HandleSelectedModel();
                OnPropertyChanged(nameof(SelectedModel));
            }
        }

        public DropdownItem SelectedModule
        {
            get { return _selectedModule; }
            set
            {
                if (_selectedModule == value)
                {
                    return;
                }
                _selectedModule = value;
                HandleSelectedModule();
                OnPropertyChanged(nameof(SelectedModule));
            }
        }

        /// <summary>
        /// If thisItem is not a View, or there is no item, OnViewSelected receives null, which
        /// clears any view error.
        /// </summary>
        public DropdownItem SelectedView
        {
            get { return _selectedView; }
            set
            {
                if (_selectedView == value)
                {
                    return;
                }
                _selectedView = value;
                OnViewSelected(_selectedView?.thisItem as View);
                OnPropertyChanged(nameof(SelectedView));
            }
        }

        public List<Customer> Customers
        {
            get { return _customers; }
            set
            {
                _customers = value;
                OnPropertyChanged(nameof(Customers));
            }
        }

        public List<DropdownItem> Models
        {
            get { return _models; }
            set
            {
                _models = value;
                OnPropertyChanged(nameof(Models));
            }
        }

        public List<DropdownItem> Modules
        {
            get { return _modules; }
            set
            {
                _modules = value;
                OnPropertyChanged(nameof(Modules));
            }
        }

        public List<DropdownItem> Views
        {
            get { return _views; }
            set
            {
                _views = value;
                OnPropertyChanged(nameof(Views));
            }
        }

        public EditViewAvailableSelections EditViewAvailableSelections { get; set; }

        public DorriliaViewObjectDetails CustomerInformation
        {
            get { return _customerInformation; }
            set
            {
                _customerInformation = value;
                OnPropertyChanged(nameof(CustomerInformation));
            }
        }

        public DorriliaViewObjectDetails ModelInformation
        {
            get { return _modelInformation; }
            set
            {
                _modelInformation = value;
                OnPropertyChanged(nameof(ModelInformation));
            }
        }

        public DorriliaViewObjectDetails ModuleInformation
        {
            get { return _moduleInformation; }
            set
            {
                _moduleInformation = value;
                OnPropertyChanged(nameof(ModuleInformation));
            }
        }

        public DorriliaViewObjectDetails ViewInformation
        {
            get { return _viewInformation; }
            set
            {
                _viewInformation = value;
                OnPropertyChanged(nameof(ViewInformation));
            }
        }

        /// <summary>
        /// Falls back to the localised text whenever the field is null, including after null is
        /// assigned.
        /// </summary>
        public string MapViewInstructions
        {
            get
            {
                if (_mapViewInstructions == null)
                {
                    _mapViewInstructions = LocalisedResource.MapViewInstructions;
                }

                return _mapViewInstructions;
            }
            set
            {
                _mapViewInstructions = value;
                OnPropertyChanged(nameof(MapViewInstructions));
            }
        }

        public bool EditMode
        {
            get { return _editMode; }
            set
            {
                _editMode = value;
                OnPropertyChanged(nameof(EditMode));
            }
        }

        public bool EditModeExcel
        {
            get { return _editModeExcel; }
            set
            {
                _editModeExcel = value;
                OnPropertyChanged(nameof(EditModeExcel));
            }
        }

        /// <summary>
        /// Customers starts as an empty list so the restore methods can search it before any load
        /// has finished.
        /// </summary>
        public ViewSelectionViewModel(bool editMode)
        {
            _log.Info("Instantiating ViewSelectionViewModel");
            EditViewAvailableSelections = new EditViewAvailableSelections();
            Customers = new List<Customer>();
            EditMode = editMode;
            Setup();
        }

        /// <summary>
        /// Each property maps to a list holding one message. AddError replaces the list rather than
        /// appending to it.
        /// </summary>
        private readonly Dictionary<string, ICollection<string>> _errors = new Dictionary<string, ICollection<string>>();
        private List<Customer> _allCustomers = new List<Customer>();


        /// <summary>
        /// The three service calls run one after another on a thread-pool thread. The result is
        /// captured by the lambda and read after the await, and an exception from any call surfaces
        /// through the await.
        /// </summary>
        private async Task<BackgroundWorkerItems> CollectData()
        {
            var result = new BackgroundWorkerItems();
            
            await Task.Run(() =>
            {
                var service = LoginState.Service;
                var customers = service.GetCustomers();
                var workspaces = service.GetWorkspaces();
                var modelMap = service.GetModelMap();
                result = new BackgroundWorkerItems(customers, workspaces, modelMap);
            });
            
            return result;
        }

        /// <summary>
        /// This is async void, so callers cannot await it or catch its exceptions. Without an
        /// internet connection it returns without changing lists or raising ItemsLoaded. The
        /// current customer is remembered so its models can be rebuilt from the fresh model map.
        /// </summary>
        internal async void LoadCustomersAsync()
        {
            if (!InternetConnectionHelper.CheckForInternetConnection())
            {
                return;
            }

            Customer currentCustomer = null;
            if (SelectedCustomer != null)
            {
                currentCustomer = SelectedCustomer;
            }

            var workerItems = await CollectData();
            // The cache is replaced before the customer list so that GetAllCustomerModels below
            // reads the new map.
            SelectionDataCache = new ViewSelectionData
            {
                Customers = workerItems.Customers,
                Workspaces = workerItems.Workspaces,
                ModelMap = workerItems.ModelMap
            };

            Customers = workerItems.Customers;

            if (currentCustomer != null)
            {
                SelectionDataCache.Models = await GetAllCustomerModels(currentCustomer);
            }

            // Clearing SelectedModel, if one was set, cascades through HandleSelectedModel. That
            // sets Modules and SelectedModule to null, then HandleSelectedModule sets Views and
            // SelectedView to null, and OnViewSelected(null) runs.
            if (SelectionDataCache.LoadModels)
            {
                Models = CreateListItems(SelectionDataCache.Models, DropdownType.Model);
                SelectedModel = null;
            }

            // Zero customers reports the no-access error. Exactly one customer is reported and
            // then auto-selected, which starts the customer cascade. More than one waits for the
            // user to choose.
            if (Customers.Count == 0)
            {
                OnItemsLoaded(LocalisedResource.MapViewInstructionsNoAccessError, false, NotificationTypes.Error);
            }
            else if (Customers.Count == 1)
            {
                OnItemsLoaded(LocalisedResource.MapViewInstructions, true, NotificationTypes.OK);
                SelectedCustomer = Customers[0];
            }
            else
            {
                OnItemsLoaded(LocalisedResource.MapViewInstructions, true, NotificationTypes.OK);
            }
        }

        /// <summary>
        /// Does the same as LoadCustomersAsync but blocks the calling thread. It also never
        /// auto-selects a single customer.
        /// </summary>
        internal void LoadCustomersSync()
        {
            if (!InternetConnectionHelper.CheckForInternetConnection())
            {
                return;
            }

            Customer currentCustomer = null;
            if (SelectedCustomer != null)
            {
                currentCustomer = SelectedCustomer;
            }

            var service = LoginState.Service;
            var customers = service.GetCustomers();
            var workspaces = service.GetWorkspaces();
            var modelMap = service.GetModelMap();

            SelectionDataCache = new ViewSelectionData
            {
                Customers = customers,
                Workspaces = workspaces,
                ModelMap = modelMap
            };

            Customers = customers;

            if (currentCustomer != null)
            {
                // Blocks on the task. Because GetAllCustomerModels awaits with
                // ConfigureAwait(false), its completion does not need to resume on this blocked
                // thread's synchronization context.
                SelectionDataCache.Models = GetAllCustomerModels(currentCustomer).Result;
            }

            if (SelectionDataCache.LoadModels)
            {
                Models = CreateListItems(SelectionDataCache.Models, DropdownType.Model);
                SelectedModel = null;
            }

            if (Customers.Count == 0)
            {
                OnItemsLoaded(LocalisedResource.MapViewInstructionsNoAccessError, false, NotificationTypes.Error);
            }
            else
            {
                OnItemsLoaded(LocalisedResource.MapViewInstructions, true, NotificationTypes.OK);
            }
        }

        /// <summary>
        /// Restores a known selection by writing the backing fields and raising OnPropertyChanged
        /// by hand. This skips the Handle methods and the reset callback. Only the view goes
        /// through its setter, so ViewSelected and the view validator still run. It stops at the
        /// first level whose id is not found.
        /// </summary>
        public async void PopulateWithCurrentView(Guid customerId, Guid modelId, long moduleId, long viewId)
        {
            _selectedCustomer = Customers.FirstOrDefault(item => item != null && item.Id == customerId);
            OnPropertyChanged(nameof(SelectedCustomer));

            if (_selectedCustomer != null)
            {
                var models = await GetAllCustomerModels(_selectedCustomer);

                Models = CreateListItems(models, DropdownType.Model);
                // Models are matched by Guid, while modules and views below are matched by long
                // ids.
                _selectedModel = Models.FirstOrDefault(item => (item.thisItem as Model)?.Id == modelId);
                OnPropertyChanged(nameof(SelectedModel));

                if (_selectedModel != null)
                {
                    try
                    {
                        var modules = (_selectedModel.thisItem as Model)?.GetModules();
                        Modules = CreateListItems(modules, DropdownType.Module);
                        _selectedModule = Modules.FirstOrDefault(item => (item.thisItem as Module)?.Id == moduleId);
                        OnPropertyChanged(nameof(SelectedModule));
                    }
                    catch (ModelException ex)
                    {
                        // After a ModelException is logged, _selectedModule keeps its earlier
                        // value, and the view step below uses that value.
                        _log.Error($"ViewSelectionViewModel: PopulateWithCurrentView Exception:{ex.Message}");
                    }

                    if (_selectedModule != null)
                    {
                        List<DropdownItem> views = null;
                        await Task.Run(() =>
                        {
                            // Fetching views runs on a thread-pool thread. Views and SelectedView
                            // are assigned after the await.
                            views = CreateListItems((_selectedModule.thisItem as Module)?.GetViews(),
                                DropdownType.View);
                        });
                        Views = views;
                        SelectedView = Views.FirstOrDefault(item => (item.thisItem as View)?.Id == viewId);

                    }
                }
            }
        }

        /// <summary>
        /// Needs the chain View, Model, Workspace, Customer, and a module. If any link is null it
        /// returns before the try block, so ConnectionName is not set. The model and module are
        /// read before SetViewToUseLoggedInUser, so they still refer to the objects taken from the
        /// view as passed in.
        /// </summary>
        public async void PopulateWithPersistedItems(View persistedView, string connectionName)
        {
            var persistedModel = persistedView.Model;
            var persistedWorkspace = persistedModel?.Workspace;
            var persistedCustomer = persistedWorkspace?.Customer;
            if (persistedCustomer == null)
            {
                return;
            }

            var persistedModule = persistedView.Module;
            if (persistedModule == null)
            {
                return;
            }
            AuthenticationHelper.SetViewToUseLoggedInUser(ref persistedView);
            try
            {
                _selectedCustomer = Customers.FirstOrDefault(item =>
                    item != null && item.Id == persistedCustomer.Id);
                OnPropertyChanged(nameof(SelectedCustomer));
                
                var models = await GetAllCustomerModels(persistedCustomer);
                Models = CreateListItems(models, DropdownType.Model);
                var persistedModelName = persistedModel.Name;
                // The name check only decides whether to continue. It also accepts the "Name
                // (Workspace)" form that GetAllCustomerModels gives duplicates; for example,
                // "Budget" in workspace "East" becomes "Budget (East)". The selection itself is
                // then matched by Id.
                bool containsModel = models.Any(item => item.Name == persistedModelName);

                if (!containsModel)
                {
                    containsModel =
                        models.Any(item => item.Name == $"{persistedModelName} ({persistedWorkspace.Name})");
                }

                if (!containsModel)
                {
                    // This return is inside the try block, so the finally block still applies the
                    // connection name.
                    return;
                }

                _selectedModel = SelectPersistedItem(persistedModel, Models);

                OnPropertyChanged(nameof(SelectedModel));

                Modules = CreateListItems(persistedModel.GetModules(), DropdownType.Module);
                _selectedModule = SelectPersistedItem(persistedModule, Modules);
                OnPropertyChanged(nameof(SelectedModule));

                // Reads the property, which returns the backing field just written. A persisted
                // module missing from the list ends the restore here.
                if (SelectedModule == null)
                {
                    return;
                }

                List<DropdownItem> views = null;
                await Task.Run(() =>
                {
                    views = CreateListItems(persistedModule.GetViews(), DropdownType.View);

                });

                Views = views;
                SelectedView = SelectPersistedItem(persistedView, Views);
            }
            catch (DorriliaAPITransportException ex)
            {
                // On a transport failure it falls back to loading models through the selected
                // customer. GetDefaultModels then clears SelectedModel, which runs the model
                // cascade.
                GetDefaultModels();
                _log.Error($"ViewSelectionViewModel: PopulateWithPersistedItems Exception:{ex.Message}");
            }
            catch (Exception ex)
            {
                _log.Error($"PopulateWithPersistedITems: {ex.Message}");
                NetworkHelper.HandleNetworkError(ex);
            }
            finally
            {
                // Runs after every return inside the try block and after either catch, but only
                // when a name was supplied.
                if (!string.IsNullOrEmpty(connectionName))
                {
                    ConnectionName = connectionName;
                }
            }
        }
        /// <summary>
        /// Builds Model objects for one customer from the cached model map on a thread-pool thread.
        /// A null customer, a null cache or no map entries give an empty list. Names shared by
        /// several of the customer's models get their workspace name appended. Because of
        /// ConfigureAwait(false), the return after the await runs on a pool thread.
        /// </summary>
        private async Task<List<Model>> GetAllCustomerModels(Customer currentCustomer)
        {
            var models = new List<Model>();
            if (currentCustomer == null)
            {
                return models;
            }

            await Task.Run(() =>
            {
                // With no cache, the null-conditional makes the map null, so the Count test fails
                // and the list stays empty.
                var customerModelMap = SelectionDataCache?.ModelMap.Where(q => q.CustomerId == currentCustomer.Id).ToList();
                if (customerModelMap?.Count > 0)
                {
                    // Create a list of duplicated model names.
                    var duplicatedModelNames = customerModelMap
                        .GroupBy(m => m.Name)
                        .Select(group => new { Name = group.Key, Count = group.Count() })
                        .Where(group => @group.Count > 1).Select(group => group.Name).ToList();

                    // Iterate through the returned set of model names.
                    foreach (var modelMap in customerModelMap)
                    {
                        // Convert the workspace ID to a workspace then add to the list of models.
                        var workspaceId = modelMap.WorkspaceId;
                        // Workspaces missing from the cache are fetched one at a time and appended
                        // to the shared cache list, so later calls find them there.
                        var containingWorkspace = SelectionDataCache.Workspaces.FirstOrDefault(q => q.Id == workspaceId);
                        if (containingWorkspace == null)
                        {
                            containingWorkspace = currentCustomer.Service.GetWorkspace(workspaceId);
                            SelectionDataCache.Workspaces.Add(containingWorkspace);
                        }
                        // Links the workspace back to this customer; PopulateWithPersistedItems
                        // walks Model, Workspace, Customer.
                        containingWorkspace.Customer = currentCustomer;
                        models.Add(new Model(containingWorkspace, modelMap.ModelId, duplicatedModelNames.Contains(modelMap.Name)
                            ? $"{modelMap.Name} ({containingWorkspace.Name})"
                            : modelMap.Name));
                    }
                }
            }).ConfigureAwait(false);
            return models;
        }

        /// <summary>
        /// Loads models through the customer object instead of the cached map. SelectedModel is
        /// cleared in the finally block even when loading fails, which runs the model cascade if a
        /// model was selected.
        /// </summary>
        private void GetDefaultModels()
        {
            try
            {
                if (SelectedCustomer != null)
                {
                    Models = CreateListItems(SelectedCustomer.GetAllCustomerModels(), DropdownType.Model);
                }
            }
            catch (Exception ex)
            {
                NetworkHelper.HandleNetworkError(ex);
                _log.Error($"ViewSelectionViewModel: GetDefaultModels Exception:{ex.Message}");
            }
            finally
            {
                SelectedModel = null;
            }
        }

        /// <summary>
        /// Matches on Id through dynamic dispatch, so both objects must expose an Id at runtime.
        /// Returns null when there is no persisted item or no match.
        /// </summary>
        private dynamic SelectPersistedItem(dynamic persistedItem, List<DropdownItem> items)
        {
            if (persistedItem == null)
            {
                return null;
            }

            return items.FirstOrDefault(item => item.thisItem != null && item.thisItem.Id == persistedItem.Id);
        }

        /// <summary>
        /// The customer is captured before the await and compared afterwards. If the user picks
        /// customer A and then B before A's models arrive, A's results are dropped and cannot
        /// overwrite B's list.
        /// </summary>
        private async void PopulateModels()
        {
            var customer = SelectedCustomer;
            if (customer == null)
            {
                return;
            }

            var models = await GetAllCustomerModels(customer);
            if (customer != SelectedCustomer)
            {
                return;
            }

            Models = CreateListItems(models, DropdownType.Model);
        }

        /// <summary>
        /// Does nothing without a selected model. GetModules is called through dynamic dispatch on
        /// the wrapped item, and a ModelException empties the module list.
        /// </summary>
        private void PopulateModules()
        {
            if (SelectedModel == null)
            {
                return;
            }
            try
            {
                Modules = CreateListItems(SelectedModel.thisItem.GetModules(), DropdownType.Module);
            }
            catch (ModelException ex)
            {
                Modules = null;
                _log.Error($"ViewSelectionViewModel: PopulateModules Exception:{ex.Message}");
            }
        }

        /// <summary>
        /// Leaves Views unchanged when no module is selected. Exceptions from GetViews are not
        /// caught here.
        /// </summary>
        private void PopulateViews()
        {
            if (SelectedModule != null)
            {
                Views = CreateListItems(SelectedModule.thisItem.GetViews(), DropdownType.View);
            }
        }

        /// <summary>
        /// The parent id comes from the parent's Id, except for customers, and a non-empty modelId
        /// overrides it. Modules and views are always appended. Other types are added only when no
        /// item with the same Id is already in the list.
        /// </summary>
        private void AddEditableItemToViewModel(dynamic itemToAdd, dynamic parentItem, DropdownType itemType, DropdownType parentType,
                                                List<EditableDropdownItem> listToAddTo, string modelId = "")
        {
            string parentId = itemType != DropdownType.Customer ? parentItem.Id : string.Empty;
            if (!string.IsNullOrEmpty(modelId))
            {
                parentId = modelId;
            }

            EditableDropdownItem editableItem = new EditableDropdownItem(itemToAdd, parentId, itemType, parentType);

            if (itemType == DropdownType.Module || itemType == DropdownType.View)
            {
                listToAddTo.Add(editableItem);
                return;
            }

            if (!listToAddTo.Any(item => ((dynamic)item.ThisObject).Id == itemToAdd.Id))
            {
                listToAddTo.Add(editableItem);
            }
        }

        /// <summary>
        /// Items are sorted by display text. For views with more than one item, the item shown as
        /// "default" is moved to the front. For example, Sales, default and Archive sort to
        /// Archive, default, Sales, then become default, Archive, Sales. The source is enumerated
        /// twice, by Select and by Count.
        /// </summary>
        public List<DropdownItem> CreateListItems(IEnumerable<dynamic> items, DropdownType type)
        {
            var list = items.Select(item => new DropdownItem(item, type)).ToList();
            list = list.OrderBy(o => o.ToString()).ToList();
            if (type == DropdownType.View && items.Count() > 1)
            {
                var defaultViewItem = list.FirstOrDefault(o => o.ToString() == "default");
                if (defaultViewItem != null)
                {
                    list.Remove(defaultViewItem);
                    list.Insert(0, defaultViewItem);
                }
            }
            return list;
        }

        public void SetSourceViewLabels(ConnectionViewModel viewModel)
        {
            // Only edit mode fills the read-only source labels. Assigning ConnectionName runs the
            // same validation as user input.
            if (EditMode)
            {
                CustomerInformation = new DorriliaViewObjectDetails(viewModel.CustomerName, viewModel.CustomerId);
                ModelInformation = new DorriliaViewObjectDetails(viewModel.ModelName, viewModel.ModelId);
                ModuleInformation = new DorriliaViewObjectDetails(viewModel.ModuleName, viewModel.ModuleId);
                ViewInformation = new DorriliaViewObjectDetails(viewModel.ViewName, viewModel.ViewId);
                ConnectionName = viewModel.ConnectionName;
            }
        }

        public event ItemsLoadedEventHandler ItemsLoaded;

        protected virtual void OnItemsLoaded(string messageText, bool result, NotificationTypes notificationType)
        {
            // The event carries the currently selected view, or null when none is selected.
            var selectedView = SelectedView?.thisItem as View;
            ItemsLoaded?.Invoke(this, new ItemsLoadedEventArgs(messageText, result, notificationType, selectedView));

        }

        public event ViewSelectedEventHandler ViewSelected;

        /// <summary>
        /// Returns error text for a proposed name, or null or whitespace when the name is
        /// acceptable.
        /// </summary>
        public Func<string, string> ConnectionNameChangedValidator;

        /// <summary>
        /// Receives the selected view's Id as a string and returns error text, or null or empty
        /// when the view is acceptable.
        /// </summary>
        public Func<string, string> ViewChangedValidator;

        protected virtual void OnViewSelected(View selectedView)
        {

            // The event is raised before validation, so handlers see the error state left by the
            // previous view.
            ViewSelected?.Invoke(this, new ViewSelectedEventArgs(selectedView));

            if (ViewChangedValidator == null)
            {
                return;
            }
            // A null view clears any view error instead of calling the validator.
            if (selectedView != null)
            {
                var error = ViewChangedValidator(selectedView.Id.ToString());
                if (string.IsNullOrEmpty(error))
                {
                    RemoveError(nameof(SelectedView));
                }
                else
                {
                    AddError(nameof(SelectedView), error);
                }
            }
            else
            {
                RemoveError(nameof(SelectedView));
            }
        }

        public void Close()
        {
            Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposing only clears the view list, which raises a property change for Views.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            if (Views != null)
            {
                Views = null;
            }
        }

        #region validate

        /// <summary>
        /// Returns null for an empty or unknown name, so errors for the whole object are never
        /// reported.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName) || !_errors.ContainsKey(propertyName))
            {
                return null;
            }

            return _errors[propertyName];
        }

        /// <summary>
        /// Raises ErrorsChanged every time, even when the same message is set again.
        /// </summary>
        public void AddError(string propertyName, string error)
        {
            _errors[propertyName] = new List<string> { error };
            NotifyErrorsChanged(propertyName);
        }

        /// <summary>
        /// Notifies even when the property had no error.
        /// </summary>
        public void RemoveError(string propertyName)
        {
            if (_errors.ContainsKey(propertyName))
            {
                _errors.Remove(propertyName);
            }

            NotifyErrorsChanged(propertyName);
        }

        public void NotifyErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Any stored error fails validation first. Otherwise all four selections must be set and
        /// the connection name must not be blank.
        /// </summary>
        public bool Validate()
        {
            if (HasErrors)
            {
                return false;
            }

            return SelectedCustomer != null && SelectedModel != null && SelectedModule != null && SelectedView != null &&
                   !string.IsNullOrWhiteSpace(ConnectionName);
        }

        #endregion

        /// <summary>
        /// Called from the constructor, where the error dictionary is already empty.
        /// </summary>
        private void Setup()
        {
            ClearValidationErrors();
        }
    }
}
