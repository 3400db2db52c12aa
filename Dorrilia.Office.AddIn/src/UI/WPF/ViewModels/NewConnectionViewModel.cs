/*
 * Drives a cascading customer, workspace, model and module picker for a new connection backed by
 * an IDorriliaDataSource. The data-source constructor loads all workspaces once, groups them by
 * customer and publishes the customers sorted by name. Each selection setter then fills the next
 * list, and each list setter auto-selects its item when it holds exactly one, so single-item
 * chains cascade down on their own. Workspaces come from the grouped dictionary, while models and
 * modules are fetched from the data source with the shared cancellation token. The add command is
 * enabled only while the connection name is not blank.
 */
namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using Dorrilia.CoreLib.Collections.Generic;
    using Dorrilia.Plugins.Data.Models;
    using Dorrilia.Office.AddIn.Interfaces;
    using Dorrilia.Office.BusinessLibrary.Data.Models;
    using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
    using Dorrilia.WPF.UI.Commands;
    using Dorrilia.WPF.UI.ViewModels;


    public class NewConnectionViewModel : BaseViewModel
    {
        /// <summary>
        /// Created in the parameterless constructor, which every other constructor chains to, and
        /// passed to every data-source call.
        /// </summary>
        private CancellationTokenSource _cts;
        private IList<Customer> _customers;
        public Customer _selCustomer;
        /// <summary>
        /// Keys are the grouping keys themselves, so customers picked from Customers find their
        /// entry; lookups use Customer's own equality, not the ID comparer used for grouping.
        /// </summary>
        private Dictionary<Customer, List<Workspace>> _custToWrkSpcDic = new Dictionary<Customer, List<Workspace>>();
        private IList<Workspace> _workspaces;
        private Workspace _selWorkspace;
        private IList<Model> _models;
        private Model _selModel;

        private IList<Module> _modules;
        private Module _selModule;
        private string _connectionName;

        private string _customerName;
        private string _customerId;

        private string _workspaceName;
        private string _workspaceId;

        private string _modelName;
        private string _modelId;
        private string _moduleName;
        private string _moduleId;
        private string _viewName;
        private string _viewId;
        private IDorriliaDataSource _dataSource;
        public int Id { get; set; }
        public string ConnectionName
        {
            get
            {
                return this._connectionName;
            }

            set
            {
                // string.Compare treats two nulls as equal, so setting the same name or null again
                // raises nothing.
                if (string.Compare(this._connectionName, value) == 0)
                {
                    return;
                }

                this._connectionName = value;
                this.RaisePropertyChangedEvent("ConnectionName");
            }
        }

        public string ApiUrl { get; set; }

        public IList<Customer> Customers
        {
            get
            {
                return this._customers;
            }

            set
            {
                if (this._customers == value)
                {
                    return;
                }

                this._customers = value;
                // Exactly one customer is auto-selected, which cascades downward; an empty or
                // multi-item list clears the selection. Example: one customer with one workspace
                // holding one model selects all three and loads that model's modules.
                this.SelectedCustomer = this._customers == null || this._customers.Count != 1 ? null : this._customers[0];
                this.RaisePropertyChangedEvent("Customers");
            }
        }

        public Customer SelectedCustomer
        {
            get
            {
                return this._selCustomer;
            }

            set
            {
                if (this._selCustomer == value)
                {
                    return;
                }

                this._selCustomer = value;
                // A null customer, or one with no entry, leaves Workspaces unchanged, so the
                // previously shown workspaces stay listed.
                if (value != null && _custToWrkSpcDic.ContainsKey(value))
                {
                    this.Workspaces = _custToWrkSpcDic[value];
                }
                this.RaisePropertyChangedEvent("SelectedCustomer");
            }
        }

        public IList<Workspace> Workspaces
        {
            get
            {
                return this._workspaces;
            }

            set
            {
                if (this._workspaces == value)
                {
                    return;
                }

                this._workspaces = value;
                this.SelectedWorkspace = this._workspaces == null || this._workspaces.Count != 1 ? null : this._workspaces[0];
                this.RaisePropertyChangedEvent("Workspaces");
            }
        }

        public Workspace SelectedWorkspace
        {
            get
            {
                return this._selWorkspace;
            }

            set
            {
                if (this._selWorkspace == value)
                {
                    return;
                }

                this._selWorkspace = value;
                this.RaisePropertyChangedEvent("SelectedWorkspace");
                // Models are fetched synchronously inside the setter, after the change
                // notification. Clearing the workspace sets Models to null, which clears
                // SelectedModel and Modules unless Models was already null.
                if (this._selWorkspace != null)
                {
                    this.Models = _dataSource.GetModels(this._selWorkspace.ID, this._cts.Token);
                }
                else
                {
                    this.Models = null;
                }
            }
        }

        public IList<Model> Models
        {
            get
            {
                return this._models;
            }

            set
            {
                if (this._models == value)
                {
                    return;
                }

                this._models = value;
                this.SelectedModel = this._models == null || this._models.Count != 1 ? null : this._models[0];
                this.RaisePropertyChangedEvent("Models");
            }
        }

        public Model SelectedModel
        {
            get
            {
                return this._selModel;
            }

            set
            {
                if (this._selModel == value)
                {
                    return;
                }

                this._selModel = value;
                this.RaisePropertyChangedEvent("SelectedModel");
                // Modules is cleared whenever the workspace or the model is null.
                if (this._selWorkspace == null || this._selModel == null)
                {
                    this.Modules = null;
                }
                else if (this._selWorkspace != null && this._selModel != null)
                {
                    this.Modules = _dataSource.GetModules(this._selWorkspace.ID, this._selModel.ID, this._cts.Token);
                }

                }
        }

        public IList<Module> Modules
        {
            get
            {
                return this._modules;
            }

            set
            {
                if (this._modules == value)
                {
                    return;
                }

                // No selection is kept or auto-picked for modules, so the cascade ends here.
                this._modules = value;
                this.RaisePropertyChangedEvent("Modules");
            }
        }
    
        public string Error
        {
            // Always null, so this view model never reports a validation error.
            get { return null; }
        }

        public RelayCommand AddConnectionCommand { get; private set; }

        private void AddEditConnection()
        {
        }

        public NewConnectionViewModel()
        {
            _cts = new CancellationTokenSource();
            // The command's can-execute check is CanAddEditConnection, so it follows the
            // connection name.
            AddConnectionCommand = new RelayCommand ((x) => { AddEditConnection(); }, (x) => CanAddEditConnection());
        }

        public NewConnectionViewModel(IDorriliaDataSource dataSource):this()
        {
            this._dataSource = dataSource;
            // This is the only workspace fetch; after it, workspace lists come from the dictionary
            // rather than the data source.
            var allWorkSpaces = _dataSource.GetWorkspaces(_cts.Token);
            // Workspaces with no Customer are grouped under this placeholder, which then sorts
            // among the real customers by its name "Unknown".
            var unknownCustomer = new Customer() { ID="unknown", Name="Unknown" };
            if (allWorkSpaces != null && allWorkSpaces.Any())
            {
                // Customers are grouped by ID, so separate Customer objects with the same ID share
                // one group, keyed by the first one seen. Example: workspaces A and B whose
                // customers both have ID "c1" give one key mapped to [A, B].
                _custToWrkSpcDic = allWorkSpaces.GroupBy(w => w.Customer ?? unknownCustomer, new DelegateComparer<Customer, string>(c => c.ID)).
                    ToDictionary(x => x.Key, x => x.ToList());
            }
            // With no workspaces, the field initializer's empty dictionary remains, so Customers
            // becomes an empty list and nothing is selected.
            this.Customers = _custToWrkSpcDic?.Keys.OrderBy(x => x.Name).ToList(); 
        }

        public NewConnectionViewModel(DocumentConnection connection, ICollection<NewConnectionViewModel> connectionsList):this()
        {
        }

        public NewConnectionViewModel(DocumentConnection connection, ICollection<NewConnectionViewModel> connectionsList, ICollection<DorriliaObject> dorriliaComponents):this(connection, connectionsList)
        {
        }

        public DocumentConnection CreateDocumentConnection()
        {
            var conn = new DocumentConnection();
            return conn;
        }

        public bool CanAddEditConnection()
        {
           return !string.IsNullOrWhiteSpace(this.ConnectionName);
      }


        /// <summary>
        /// MemberwiseClone is shallow: the clone shares the lists, dictionary, data source, token
        /// source and command, and that command's lambdas still act on the original instance.
        /// </summary>
        public NewConnectionViewModel Clone()
        {
            return this.MemberwiseClone() as NewConnectionViewModel;
        }

        /// <summary>
        /// Produces "Connection Name: X,Connection Id: N,Url: U," with no space after each comma
        /// and a trailing comma; a null name or URL prints as empty.
        /// </summary>
        public override string ToString()
        {
            StringBuilder str = new StringBuilder();
            str.AppendFormat("Connection Name: {0},", ConnectionName);
            str.AppendFormat("Connection Id: {0},", Id);
            str.AppendFormat("Url: {0},", ApiUrl);

            return str.ToString();
        }

    }
}
