/*
 * Builds the edit-mode connection wizard and fills it in from an existing connection. The
 * constructor fetches workspaces, models and modules in parallel and blocks until all three
 * finish. It then picks the saved customer, workspace, model, module and view out of the results.
 * Workspaces are grouped by customer and the customers are sorted by name. If the saved customer
 * isn't found, the constructor returns before any workspace, model or module is selected.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.CoreLib.Collections.Generic;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Office.AddIn.Classes;
using Dorrilia.Office.AddIn.Interfaces;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels;
using Dorrilia.Office.Addin.Interfaces.Providers;
using Dorrilia.Plugins.Data.Models;
using IApplicationSettings = Dorrilia.Office.AddIn.Interfaces.IApplicationSettings;

namespace Dorrilia.Office.AddIn.ViewModels
{
    /// <summary>
    /// View model for Edit the connection to an Dorrilia Model.
    /// </summary>
    public class EditConnectionViewModel : CreateConnectionViewModel, IDisposable
    {
        /// <summary>
        /// Supplies the dimension member limit handed to each ModuleUI that CreateModuleUI builds.
        /// </summary>
        private IPptxLimitsProvider _pptxLimitsProvider = new LimitsValueProvider();

        /// <summary>
        /// Initializes a new instance of the <see cref="EditConnectionViewModel"/> class.
        /// </summary>
        /// <param name="dataSource">
        /// The data provider.
        /// </param>
        /// <param name="connection">
        /// The connection to edit.
        /// </param>
        /// <param name="settings">
        /// The settings.
        /// </param>
        public EditConnectionViewModel(IDorriliaDataSource dataSource, ConnectionViewModel connection, IApplicationSettings settings)
        {
            if (dataSource == null) throw new ArgumentNullException("datasource");
            if (connection == null) throw new ArgumentNullException(nameof(connection));

            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _dataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));

            // Initialize values
            ConnectionId = connection.Id;

            // Edit mode offers only these two steps and starts on Connection.
            WizardSteps = new ObservableCollection<ConnectionWizardSteps>
            {
                ConnectionWizardSteps.Connection,
                ConnectionWizardSteps.Pivot
            };

            SelectedStep = ConnectionWizardSteps.Connection;

            ConnectionName = connection.ConnectionName;

            // This one token source is shared by all three fetches below.
            _cts = new CancellationTokenSource();

            var worskpacesTask = Task.Run(() => dataSource.GetWorkspacesAsync(_cts.Token));
            // Guid.Parse runs inside the task, so a malformed stored id fails that task rather
            // than the constructor directly.
            var modelsTask = Task.Run(() => dataSource.GetModelsAsync(Guid.Parse(connection.WorkspaceId), _cts.Token));
            var modulesTask = Task.Run(() => dataSource.GetModulesAsync(Guid.Parse(connection.WorkspaceId), Guid.Parse(connection.ModelId), _cts.Token));

            // Blocks the calling thread until all three tasks end; a failure in any of them is
            // rethrown here as an AggregateException.
            Task.WaitAll(worskpacesTask, modelsTask, modulesTask);

            var workspaces = worskpacesTask.Result;

            var unknownCustomer = new Customer() { ID = "unknown", Name = "Unknown" };

            if (workspaces != null && workspaces.Any())
            {
                // Workspaces with a null Customer share the placeholder key. The comparer matches
                // customers by ID alone, so two workspaces whose customers both have ID "c1" land
                // under one key.
                _custToWrkSpcDic = workspaces.GroupBy(w => w.Customer ?? unknownCustomer, new DelegateComparer<Customer, string>(x=>x.ID))
                    .ToDictionary(x => x.Key, x => x.ToList());
            }

            // Stays null when no workspaces came back, which leaves _selCustomer null and forces
            // the early return below.
            _customers = _custToWrkSpcDic?.Keys.OrderBy(c => c.Name).ToList();
            _selCustomer = _customers?.FirstOrDefault(c => c.ID == connection.CustomerId);

            // The early return leaves _workspaces, _models and _modules unset even though they
            // were already fetched.
            if (_selCustomer == null || _custToWrkSpcDic == null || !_custToWrkSpcDic.ContainsKey(_selCustomer))
                return;

            if (_custToWrkSpcDic.ContainsKey(_selCustomer))
            {
                _workspaces = _custToWrkSpcDic[_selCustomer];
            }

            _selWorkspace = _workspaces?.FirstOrDefault(m => m.ID == Guid.Parse(connection.WorkspaceId));

            _models = modelsTask.Result;
            _selModel = _models?.FirstOrDefault(m => m.ID == Guid.Parse(connection.ModelId));

            _modules = modulesTask.Result?
                    .Select(m => CreateModuleUI(m))
                    .ToList();

            // long.Parse throws FormatException if the stored ModuleId isn't numeric.
            var module = _modules?.FirstOrDefault(m => m.Module.ID == long.Parse(connection.ModuleId));

            // An empty ViewId means no view was saved, so SelectedConnectionObject is left
            // untouched.
            if (connection.ViewId != string.Empty)
            {
                // When no key matches, FirstOrDefault yields a default pair, so Value is null.
                SelectedConnectionObject = module?.ViewsUI.FirstOrDefault(v => v.Key == long.Parse(connection.ViewId)).Value;
            }
        }

        private ModuleUI CreateModuleUI(Module module)
        {
            return new ModuleUI(module, _pptxLimitsProvider.DimensionMemberLimit);
        }
    }
}
