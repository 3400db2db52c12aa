/*
 * Drives the connection wizard as a cascade of loads that are started and not awaited:
 * construction reads the workspaces, setting SelectedWorkspace reads its models, setting
 * SelectedModel reads its modules and their views, and setting SelectedConnectionObject builds a
 * connection and a PivotAndFilterViewModel for it. Every load runs through RunBusyAsync and shares
 * one cancellation token. In remap mode each load selects the entry whose ID matches the remapped
 * connection, so the cascade walks itself down to the module and remaps the connection and its
 * group instead of building a new one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Business.Repository;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Spreadsheet.Interfaces;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels
{
    /// <summary>
    /// Connection wizard: workspace -> model -> module or one of its views, then pivot and filter. Creates a new connection, or remaps an
    /// existing one (and its multi-sheet group) onto the selected module.
    /// </summary>
    public class CreateConnectionViewModel : ReactiveObject, IDisposable
    {
        private readonly IKernelFacade _kernelFacade;
        private readonly string _quatavioServer;
        private readonly IExcelLimitsProvider _limits;
        private readonly IReactiveMessageQueue _messageQueue;
        private readonly DorriliaConnection _connectionToRemap;
        private readonly DorriliaConnection[] _groupToRemap;
        /// <summary>
        /// One source for the whole instance: once Cancel runs, the token stays cancelled for every
        /// later load too.
        /// </summary>
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        private Workspace _selectedWorkspace;
        private Model _selectedModel;
        private IConnectionObject _selectedConnectionObject;
        private PivotAndFilterViewModel _pivotAndFilterVM;
        private bool _isBusy;

        /// <summary>Dispatcher of the most recently loaded wizard window.</summary>
        public static Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// SheetId defaults to zero for a new connection; the remap constructors pass the
        /// connection's own SheetId. The workspace load starts at once and is not awaited, so the
        /// constructor returns with IsBusy already true and Workspaces possibly still empty.
        /// </summary>
        public CreateConnectionViewModel(IKernelFacade kernelFacade, string quatavioServer, ImmutableVector layoutAxisPosition,
            IWorkbookSettings workbookSettings, IExcelLimitsProvider limitsProvider, IHelpUriProvider helpUriProvider,
            IApplicationHostInformationProvider applicationHostInformationProvider, IExcelStringProvider excelStringProvider,
            IReactiveMessageQueue messageQueue, IWorkbookTracker workbookTracker, long sheetId = 0)
        {
            _kernelFacade = kernelFacade;
            _quatavioServer = quatavioServer;
            _limits = limitsProvider;
            _messageQueue = messageQueue;
            LayoutAxisPosition = layoutAxisPosition;
            WorkbookSettings = workbookSettings;
            SheetId = sheetId;
            _ = LoadAsync();
        }

        /// <summary>
        /// Remaps a single connection: the group passed on is empty, so ExistingConnectionGroup
        /// ends up empty.
        /// </summary>
        public CreateConnectionViewModel(DorriliaConnection connection, IKernelFacade kernelFacade, string quatavioServer,
            ImmutableVector layoutAxisPosition, IWorkbookSettings workbookSettings, IExcelLimitsProvider limitsProvider,
            IHelpUriProvider helpUriProvider, IApplicationHostInformationProvider applicationHostInformationProvider,
            IExcelStringProvider excelStringProvider, IReactiveMessageQueue messageQueue, IWorkbookTracker workbookTracker)
            : this(connection, new DorriliaConnection[0], kernelFacade, quatavioServer, layoutAxisPosition, workbookSettings, limitsProvider,
                helpUriProvider, applicationHostInformationProvider, excelStringProvider, messageQueue, workbookTracker)
        {
        }

        /// <summary>
        /// connectionGroup may include the connection itself; BuildConnectionAsync drops it by Guid
        /// before remapping the rest.
        /// </summary>
        public CreateConnectionViewModel(DorriliaConnection connection, DorriliaConnection[] connectionGroup, IKernelFacade kernelFacade,
            string quatavioServer, ImmutableVector layoutAxisPosition, IWorkbookSettings workbookSettings, IExcelLimitsProvider limitsProvider,
            IHelpUriProvider helpUriProvider, IApplicationHostInformationProvider applicationHostInformationProvider,
            IExcelStringProvider excelStringProvider, IReactiveMessageQueue messageQueue, IWorkbookTracker workbookTracker)
            : this(kernelFacade, quatavioServer, layoutAxisPosition, workbookSettings, limitsProvider, helpUriProvider,
                applicationHostInformationProvider, excelStringProvider, messageQueue, workbookTracker, connection.SheetId)
        {
            _connectionToRemap = connection;
            _groupToRemap = connectionGroup;
            IsWritable = connection.IsWritable;
        }

        public ImmutableVector LayoutAxisPosition { get; }
        public IWorkbookSettings WorkbookSettings { get; }
        public long SheetId { get; }
        public bool IsWritable { get; set; }
        public bool IsRemapping => _connectionToRemap != null;

        public ObservableCollection<Workspace> Workspaces { get; } = new ObservableCollection<Workspace>();
        public ObservableCollection<Model> Models { get; } = new ObservableCollection<Model>();
        public ObservableCollection<IConnectionObject> Modules { get; } = new ObservableCollection<IConnectionObject>();

        public bool IsBusy { get => _isBusy; set => this.RaiseAndSetIfChanged(ref _isBusy, value); }

        public Workspace SelectedWorkspace
        {
            get => _selectedWorkspace;
            // Each change restarts the chain below it: LoadModelsAsync empties Models and Modules
            // before reading, so a null workspace leaves both lists empty.
            set { this.RaiseAndSetIfChanged(ref _selectedWorkspace, value); _ = LoadModelsAsync(); }
        }

        public Model SelectedModel
        {
            get => _selectedModel;
            set { this.RaiseAndSetIfChanged(ref _selectedModel, value); _ = LoadModulesAsync(); }
        }

        /// <summary>Selecting a module builds the connection for it and the pivot and filter step.</summary>
        public IConnectionObject SelectedConnectionObject
        {
            get => _selectedConnectionObject;
            // Every set, including the one LoadModulesAsync makes in remap mode, starts a new
            // build whose result replaces PivotAndFilterVM.
            set { this.RaiseAndSetIfChanged(ref _selectedConnectionObject, value); _ = BuildConnectionAsync(); }
        }

        public PivotAndFilterViewModel PivotAndFilterVM { get => _pivotAndFilterVM; private set => this.RaiseAndSetIfChanged(ref _pivotAndFilterVM, value); }

        /// <summary>The new connection (create) built from the selected module.</summary>
        public DorriliaConnection Connection => PivotAndFilterVM?.Connection;

        /// <summary>The remapped connection; null until a module is selected.</summary>
        public DorriliaConnection ExistingConnection { get; private set; }

        /// <summary>The other members of the remapped connection's group, remapped the same way.</summary>
        public IEnumerable<DorriliaConnection> ExistingConnectionGroup { get; private set; } = Enumerable.Empty<DorriliaConnection>();

        /// <summary>
        /// Uses the built connection's name once there is one, otherwise the selected module's
        /// name, and null when neither exists.
        /// </summary>
        public string Name => Connection?.Name ?? SelectedConnectionObject?.Module?.Name;

        public void Cancel() => _cts.Cancel();

        public void Dispose() => _cts.Dispose();

        /// <summary>
        /// Wraps one load: IsBusy is true while it runs and is reset in finally even on failure. A
        /// cancellation is swallowed, so a cancelled load simply ends; any other exception is left
        /// on the returned task, which the callers here discard.
        /// </summary>
        private async Task RunBusyAsync(Func<Task> work)
        {
            IsBusy = true;
            try
            {
                await work();
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        private Task LoadAsync() => RunBusyAsync(async () =>
        {
            // Read yields an observable; awaiting ToList waits for it to complete and gathers
            // every workspace into one list before the collection is replaced.
            var workspaces = await _kernelFacade.FetchWorkspaceRepository().Read(_cts.Token).ToList();
            Replace(Workspaces, workspaces);
            if (_connectionToRemap != null)
            {
                // If the remapped connection's workspace is not among those read, this sets null
                // and the chain stops with empty models and modules.
                SelectedWorkspace = Workspaces.FirstOrDefault(w => w.ID == _connectionToRemap.WorkspaceID);
            }
        });

        private Task LoadModelsAsync() => RunBusyAsync(async () =>
        {
            Models.Clear();
            Modules.Clear();
            if (SelectedWorkspace == null) return;
            var models = await _kernelFacade.FetchModelRepository().Read(SelectedWorkspace.ID, _cts.Token).ToList();
            Replace(Models, models);
            if (_connectionToRemap != null)
            {
                SelectedModel = Models.FirstOrDefault(m => m.ID == _connectionToRemap.ModelID);
            }
        });

        private Task LoadModulesAsync() => RunBusyAsync(async () =>
        {
            Modules.Clear();
            if (SelectedWorkspace == null || SelectedModel == null) return;
            var modules = await _kernelFacade.FetchModuleRepository().Read(SelectedWorkspace.ID, SelectedModel.ID, _cts.Token).ToList();
            // Flattens each module into an entry for itself followed by one per view: a module A
            // with views V1 and V2 gives A, A / V1 and A / V2; a null Views list gives A only.
            Replace(Modules, modules.SelectMany(m => new IConnectionObject[] { new ModuleItem(m) }.Concat((m.Views ?? new ModuleView[0]).Select(v => new ModuleItem(m, v)))));
            if (_connectionToRemap != null)
            {
                // Matches on module ID alone, and a module's own entry comes before its views, so
                // a remap lands on the module entry and not on one of its views.
                SelectedConnectionObject = Modules.FirstOrDefault(m => m.Module.ID == _connectionToRemap.ModuleID);
            }
        });

        private Task BuildConnectionAsync() => RunBusyAsync(async () =>
        {
            var module = SelectedConnectionObject?.Module;
            // Without a module, workspace and model nothing is built and PivotAndFilterVM keeps
            // its earlier value.
            if (module == null || SelectedWorkspace == null || SelectedModel == null) return;
            if (_connectionToRemap != null)
            {
                ExistingConnection = Remap(_connectionToRemap, module);
                // The group is filtered by Guid so the primary connection is not remapped twice;
                // every other member is moved onto the same workspace, model and module.
                ExistingConnectionGroup = _groupToRemap.Where(c => c.Guid != _connectionToRemap.Guid).Select(c => Remap(c, module)).ToArray();
                // A connection read back from a workbook has no dimension data: they are read from the server, as a refresh reads them.
                await ConnectionHelper.SynchroniseConnectionWithQUATAVIO(ExistingConnection, _kernelFacade.FetchWorkspaceRepository(),
                    _kernelFacade.FetchModelRepository().BindTo(ExistingConnection), _kernelFacade.FetchModuleRepository().BindTo(ExistingConnection),
                    _kernelFacade.FetchDimensionRepository().BindTo(ExistingConnection), _kernelFacade.FetchDimensionMemberRepository().BindTo(ExistingConnection),
                    _kernelFacade.FetchLineItemRepository().BindTo(ExistingConnection),
                    ExistingConnection is ViewConnection existingView ? _kernelFacade.FetchViewRepository().BindTo(existingView) : null, false, false, _cts.Token);
                // Passed false for isNewOrPivoted, whereas a newly built connection gets true
                // through SetConnection, which this branch does not call.
                PivotAndFilterVM = new PivotAndFilterViewModel(ExistingConnection, _limits, false);
                return;
            }

            var dimensions = await ConnectionHelper.GetDimensionsAndMembersAsync(SelectedWorkspace.ID, SelectedModel.ID, module.ID, module, 0, null,
                _kernelFacade.FetchDimensionRepository(), _kernelFacade.FetchDimensionMemberRepository(), _kernelFacade.FetchLineItemRepository(), _cts);
            var view = (SelectedConnectionObject as ModuleItem)?.View;
            if (view != null)
            {
                // A view starts as the server serves it: its axes, the members it shows ticked, its selected page members.
                var definition = await _kernelFacade.FetchViewRepository().Read(SelectedWorkspace.ID, SelectedModel.ID, module.ID, view.ID, null, _cts.Token);
                // The view definition decides which dimensions land on pages, rows and columns.
                ConnectionHelper.PivotAccordingToView(definition, dimensions, out var viewPages, out var viewRows, out var viewColumns);
                // Collects every member ID listed on the view's row and column axes; a missing
                // axis, or one without IDs, adds nothing.
                var shown = new[] { definition.Definition.RowAxis, definition.Definition.ColumnAxis }.Where(a => a?.DimensionMembersIDs != null)
                    .SelectMany(a => a.DimensionMembersIDs.SelectMany(ids => ids)).ToList();
                // Ticks exactly the row and column members the view lists: with listed IDs 5 and 7
                // and members 5, 6 and 7, members 5 and 7 are ticked and 6 is unticked.
                foreach (var member in viewRows.Concat(viewColumns).SelectMany(d => d.Value)) member.IsSelected = shown.Contains(member.ID);
                SetConnection(new ViewConnection(SelectedWorkspace, SelectedModel, module, definition, viewPages, viewRows, viewColumns,
                    ConnectionHelper.ReadDefaultPageMembersFromView(definition, viewPages)));
                return;
            }

            var pivotables = dimensions?.Keys.ToList() ?? new List<IPivotable>();
            // Default layout: first dimension on rows, last on columns, the others on pages (first member active).
            var rows = pivotables.Take(1).ToDictionary(p => p, p => dimensions[p]);
            // For dimensions A, B, C, D in key order: rows get A; columns reverse B, C, D and take
            // D; pages reverse, drop D and reverse back to B, C. With only A, columns and pages
            // are empty; with A and B there are no pages.
            var columns = pivotables.Skip(1).Reverse().Take(1).ToDictionary(p => p, p => dimensions[p]);
            var pages = pivotables.Skip(1).Reverse().Skip(1).Reverse().ToDictionary(p => p, p => dimensions[p]);
            // A page with no members gets no entry; otherwise the first member already ticked
            // wins, else the first member.
            var activePageMembers = pages.Where(p => p.Value.Any()).ToDictionary(p => p.Key, p => p.Value.FirstOrDefault(m => m.IsSelected) ?? p.Value.First());
            SetConnection(new QueryConnection(SelectedWorkspace, SelectedModel, module, pages, rows, columns, activePageMembers));
        });

        /// <summary>
        /// Common tail of both new-connection branches: stamps this wizard's server, writability
        /// and sheet on the connection before handing it to a fresh PivotAndFilterViewModel.
        /// </summary>
        private void SetConnection(DorriliaConnection connection)
        {
            connection.QUATAVIOHash = _quatavioServer;
            connection.IsWritable = IsWritable;
            connection.SheetId = SheetId;
            // An active page member is a ticked one, so pages left as they start pass Finish and the later pivot and refresh.
            foreach (var member in connection.ActivePageMemberByDimID?.Values.Where(m => m != null) ?? Enumerable.Empty<IDimensionMetaData>()) member.IsSelected = true;
            PivotAndFilterVM = new PivotAndFilterViewModel(connection, _limits, true);
            // Connection and Name are computed, so their change is raised by hand once
            // PivotAndFilterVM holds the new connection.
            this.RaisePropertyChanged(nameof(Connection));
            this.RaisePropertyChanged(nameof(Name));
        }

        /// <summary>
        /// Swaps the connection's workspace, model and module for the current selection and the
        /// given module while carrying its own view ID and name across, and returns what Remap
        /// gives back.
        /// </summary>
        private DorriliaConnection Remap(DorriliaConnection connection, Module module) =>
            connection.Remap(_quatavioServer, SelectedWorkspace.ID, SelectedWorkspace.Name, SelectedModel.ID, SelectedModel.Name,
                module.ID, module.Name, connection.ViewID, connection.ViewName);

        /// <summary>
        /// Clears then adds item by item, so bound views see a reset followed by one add per item.
        /// </summary>
        private static void Replace<T>(ObservableCollection<T> target, IEnumerable<T> items)
        {
            target.Clear();
            foreach (var item in items)
            {
                target.Add(item);
            }
        }

        /// <summary>
        /// Entry of the module list: either a module, with View null, or one of its views. It
        /// always reports itself available and never has a selected child.
        /// </summary>
        private class ModuleItem : ReactiveObject, IConnectionObject
        {
            private bool _isSelected;

            public ModuleItem(Module module, ModuleView view = null)
            {
                Module = module;
                View = view;
            }

            public Module Module { get; }
            /// <summary>One of the module's views (a view connection), or null for the module itself.</summary>
            public ModuleView View { get; }
            public string Name => View == null ? Module.Name : Module.Name + " / " + View.Name;
            public bool IsAvailable => true;
            public bool IsSelected { get => _isSelected; set => this.RaiseAndSetIfChanged(ref _isSelected, value); }
            public bool IsChildSelected => false;
        }
    }
}
