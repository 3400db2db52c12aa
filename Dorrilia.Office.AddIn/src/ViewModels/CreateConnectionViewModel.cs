/*
 * Drives the connection wizard's cascading pickers. The constructor loads every workspace once and
 * groups them by customer. Each selection setter then refills the next list and clears the
 * selection below it, so picking a new customer resets the workspace, model and connection object
 * in turn. Models and modules are fetched synchronously through RunBusy, which raises IsBusy
 * around the call and turns a cancellation into a null list. All fetches share one
 * CancellationTokenSource, and Connection is rebuilt from the current selections each time it is
 * read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Dorrilia.CoreLib.Collections.Generic;
using Dorrilia.Office.AddIn.Classes;
using Dorrilia.Office.AddIn.Classes.Connections;
using Dorrilia.Office.AddIn.Interfaces;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels;
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Office.AddIn.ViewModels
{
    /// <summary>
    /// Connection wizard (name, then customer -> workspace -> model -> module/view). Connection is built
    /// from the selections; Finish asks PivotAndFilterVM to validate it.
    /// </summary>
    public class CreateConnectionViewModel : ViewModelBase, IDisposable
    {
        protected IApplicationSettings _settings;
        protected IDorriliaDataSource _dataSource;
        /// <summary>
        /// Created once in the public constructor and used for every fetch this object makes;
        /// Cancel trips it and Dispose releases it.
        /// </summary>
        protected CancellationTokenSource _cts;
        /// <summary>
        /// Maps each customer to its workspaces. It stays null when the data source returns no
        /// workspaces, which also leaves Customers null.
        /// </summary>
        protected Dictionary<Customer, List<Workspace>> _custToWrkSpcDic;
        protected List<Customer> _customers;
        protected Customer _selCustomer;
        protected List<Workspace> _workspaces;
        protected Workspace _selWorkspace;
        protected IList<Model> _models;
        protected Model _selModel;
        protected List<ModuleUI> _modules;
        private IConnectionObject _selectedConnectionObject;
        private ConnectionWizardSteps _selectedStep;
        private string _connectionName;
        private bool _isBusy;

        /// <summary>Dispatcher of the most recently loaded wizard window.</summary>
        public static Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Leaves every field unset, so a derived class must assign _dataSource, _settings and _cts
        /// before any workspace or model is selected.
        /// </summary>
        protected CreateConnectionViewModel()
        {
        }

        public CreateConnectionViewModel(IDorriliaDataSource dataSource, IApplicationSettings settings)
        {
            _dataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _cts = new CancellationTokenSource();
            WizardSteps = new ObservableCollection<ConnectionWizardSteps>
            {
                ConnectionWizardSteps.Name,
                ConnectionWizardSteps.Connection,
                ConnectionWizardSteps.Pivot
            };
            SelectedStep = ConnectionWizardSteps.Name;

            // Workspaces without a customer are grouped under this placeholder, so they still
            // appear in the list under the name Unknown.
            var unknownCustomer = new Customer() { ID = "unknown", Name = "Unknown" };
            // Synchronous fetch during construction; Cancel cannot have been called on this
            // brand-new token yet.
            var workspaces = dataSource.GetWorkspaces(_cts.Token);
            if (workspaces != null && workspaces.Any())
            {
                // Grouping compares customers by ID, so separate Customer instances with the same
                // ID merge into one key. That key is the first instance seen, and the lookups in
                // SelectedCustomer succeed for these key instances as listed in Customers.
                _custToWrkSpcDic = workspaces.GroupBy(w => w.Customer ?? unknownCustomer, new DelegateComparer<Customer, string>(x => x.ID))
                    .ToDictionary(x => x.Key, x => x.ToList());
            }

            // Sorted by name for display; for example, keys Beta, Unknown, Acme come out as Acme,
            // Beta, Unknown.
            _customers = _custToWrkSpcDic?.Keys.OrderBy(c => c.Name).ToList();
        }

        public int ConnectionId { get; set; }

        public ObservableCollection<ConnectionWizardSteps> WizardSteps { get; protected set; }

        public ConnectionWizardSteps SelectedStep
        {
            get => _selectedStep;
            set { _selectedStep = value; OnPropertyChanged(nameof(SelectedStep)); }
        }

        public string ConnectionName
        {
            get => _connectionName;
            set { _connectionName = value; OnPropertyChanged(nameof(ConnectionName)); }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set { _isBusy = value; OnPropertyChanged(nameof(IsBusy)); }
        }

        public List<Customer> Customers => _customers;

        public Customer SelectedCustomer
        {
            get => _selCustomer;
            set
            {
                _selCustomer = value;
                // A null customer, or one that is not among the keys, yields a null workspace list
                // instead of throwing.
                _workspaces = value != null && _custToWrkSpcDic != null && _custToWrkSpcDic.ContainsKey(value) ? _custToWrkSpcDic[value] : null;
                // Goes through the property rather than the field so the reset cascades: models,
                // the selected model, modules and the connection object are all cleared.
                SelectedWorkspace = null;
                OnPropertyChanged(nameof(SelectedCustomer));
                OnPropertyChanged(nameof(Workspaces));
            }
        }

        public List<Workspace> Workspaces => _workspaces;

        public Workspace SelectedWorkspace
        {
            get => _selWorkspace;
            set
            {
                _selWorkspace = value;
                // Blocks the calling thread while the models load; a cancelled fetch leaves Models
                // null.
                _models = value == null ? null : RunBusy(() => _dataSource.GetModels(value.ID, _cts.Token));
                SelectedModel = null;
                OnPropertyChanged(nameof(SelectedWorkspace));
                OnPropertyChanged(nameof(Models));
            }
        }

        public IList<Model> Models => _models;

        public Model SelectedModel
        {
            get => _selModel;
            set
            {
                _selModel = value;
                // Loads the modules of the current workspace and this model, and wraps each with
                // the settings' DimensionMemberLimit, which decides its IsAvailable. If RunBusy
                // returns null, the projection is skipped and Modules stays null.
                _modules = value == null ? null
                    : RunBusy(() => _dataSource.GetModules(_selWorkspace.ID, value.ID, _cts.Token))?
                        .Select(m => new ModuleUI(m, _settings.DimensionMemberLimit)).ToList();
                SelectedConnectionObject = null;
                OnPropertyChanged(nameof(SelectedModel));
                OnPropertyChanged(nameof(Modules));
                // ConnectionObjects is computed from _modules, so its change is announced here as
                // well.
                OnPropertyChanged(nameof(ConnectionObjects));
            }
        }

        public List<ModuleUI> Modules => _modules;

        /// <summary>Each module followed by its views: the list the wizard's view picks SelectedConnectionObject from.</summary>
        public IEnumerable<IConnectionObject> ConnectionObjects => _modules?.SelectMany(m => new IConnectionObject[] { m }.Concat(m.ViewsUI.Values)).ToList();

        /// <summary>A module (its default view) or one of its views.</summary>
        public IConnectionObject SelectedConnectionObject
        {
            get => _selectedConnectionObject;
            set
            {
                _selectedConnectionObject = value;
                OnPropertyChanged(nameof(SelectedConnectionObject));
                // Connection is computed from this selection, so bindings to it are refreshed too.
                OnPropertyChanged(nameof(Connection));
            }
        }

        /// <summary>
        /// Returns this same instance, so bindings through PivotAndFilterVM reach this object's
        /// members.
        /// </summary>
        public CreateConnectionViewModel PivotAndFilterVM => this;

        /// <summary>The connection the selections describe; null until a module or view is chosen.</summary>
        public DorriliaConnection Connection
        {
            get
            {
                var module = _selectedConnectionObject?.Module;
                // A customer is not required: with no customer selected, CustomerId and
                // CustomerName are simply null.
                if (module == null || _selWorkspace == null || _selModel == null)
                {
                    return null;
                }

                // When a module is picked rather than one of its views, view is null and ViewId
                // and ViewName fall back to the module's. For example, picking module 12 alone
                // gives ViewId 12.
                var view = (_selectedConnectionObject as ModuleUI.ViewUI)?.View;
                return new DorriliaConnection
                {
                    Id = ConnectionId,
                    Name = ConnectionName,
                    CustomerId = _selCustomer?.ID,
                    CustomerName = _selCustomer?.Name,
                    WorkspaceId = _selWorkspace.ID,
                    WorkspaceName = _selWorkspace.Name,
                    ModelId = _selModel.ID,
                    ModelName = _selModel.Name,
                    ModuleId = module.ID,
                    ModuleName = module.Name,
                    ViewId = view?.ID ?? module.ID,
                    ViewName = view?.Name ?? module.Name
                };
            }
        }

        /// <summary>A connection needs a name and an available module or view.</summary>
        public bool ValidateConnection()
        {
            // A view takes its IsAvailable from its parent ModuleUI, so every view of a module
            // over the member limit fails this check too.
            return !string.IsNullOrWhiteSpace(ConnectionName) && _selectedConnectionObject != null && _selectedConnectionObject.IsAvailable;
        }

        /// <summary>
        /// The token stays cancelled, so every later fetch of this instance sees it as cancelled.
        /// </summary>
        public void Cancel() => _cts?.Cancel();

        /// <summary>
        /// After this call, selecting a workspace or model reads Token from a disposed source,
        /// which throws.
        /// </summary>
        public void Dispose() => _cts?.Dispose();

        /// <summary>
        /// Runs work on the calling thread with IsBusy set to true. An OperationCanceledException
        /// becomes default(T), which is null for the lists, while any other exception propagates.
        /// The finally block resets IsBusy in every case.
        /// </summary>
        private T RunBusy<T>(Func<T> work)
        {
            IsBusy = true;
            try
            {
                return work();
            }
            catch (OperationCanceledException)
            {
                return default(T);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
