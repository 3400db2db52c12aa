/*
 * Builds and hands out the add-in's shared services and data repositories without creating any of
 * them up front. The constructor wraps most factory delegates in Lazy wrappers, so each service is
 * built on the first read of its property and that same instance is returned afterwards. The nine
 * Fetch methods skip caching and call their delegate on every request. When a new data-source
 * selection arrives on the settings stream, the user, SSO and basic authentication wrappers are
 * swapped for fresh ones, so the next read of those properties builds new instances instead of
 * reusing the old ones.
 */
#region using

using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Forms;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Extensions.ProxyResolver.Interfaces;
using Installer.Helpers;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.UI.Factories;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Data;
using Dorrilia.Plugins.Data.Quatavio.Repositories;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Dorrilia.Plugins.Excel.GUI.Controllers;
using Dorrilia.Plugins.Excel.GUI.Data;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.GUI.Interfaces;
using Dorrilia.Spreadsheet.Repository;

#endregion

#pragma warning disable 612
namespace Dorrilia.Plugins.Excel.GUI.Modules
#pragma warning restore 612
{
    /// <summary>
    ///     Acts as a container for references to all dependencies for inject into the <see cref="ThisAddIn" />
    /// </summary>
    [System.Obsolete("only used for refactoring")]
    public class KernelFacade : IKernelFacade, IQuatavioDataSource
    {
        /// <summary>
        /// Not readonly because the data-source subscription in the constructor replaces this
        /// wrapper; the same holds for the SSO and user repository wrappers.
        /// </summary>
        private Lazy<IAuthenticationBasicRepository> _authenticationBasicRepository;
        private Lazy<IAuthenticationSsoRepository> _authenticationSsoRepository;
        /// <summary>
        /// Each readonly Lazy field is assigned once in the constructor, and its factory runs at
        /// most once, on the first read of the matching property.
        /// </summary>
        private readonly Lazy<CellFactory> _cellFactory;
        private readonly Lazy<ICellRepository> _cellRepository;

        // Keep track of any (and all) connections that have active groups
        private readonly Lazy<IConnectionGroupTracker> _connectionGroupTracker;

        private readonly Lazy<ExcelTaskPaneManager> _excelTaskPaneManager;
        private readonly Lazy<IGroupSyncController> _groupSyncController;
        private readonly Lazy<INamedRangeRepository> _namedRangeRepository;
        private readonly Lazy<IProxyResolver> _proxyResolver;
        private readonly Lazy<IReactiveMessageQueue> _reactiveMessageQueue;
        private readonly Lazy<ISheetRepository> _sheetRepository;
        private readonly Lazy<ISheetTabStyleController> _sheetTabStyleController;
        private readonly Lazy<ITaskPaneFactory> _taskPaneFactory;
        /// <summary>
        /// Kept separate from the fetch delegate below: this field is cached and reset when the
        /// data source changes, while the delegate runs on every fetch.
        /// </summary>
        private Lazy<IUserRepository> _userRepository;
        private readonly Lazy<ISubject<User>> _userStream;
        private string _quatavioServer;
        private readonly Lazy<TenantLoggingFeatureToggle> _tenantLoggingFeatureToggle;
        /// <summary>
        /// These delegates are stored unwrapped, so each call to the matching Fetch method invokes
        /// them again rather than reusing a cached result.
        /// </summary>
        private readonly Func<ICellDataRepository> _fetchCellDataRepository;
        private readonly Func<IDimensionRepository> _fetchDimensionRepository;
        private readonly Func<IDimensionMemberRepository> _fetchDimensionMemberRepository;
        private readonly Func<ILineItemRepository> _fetchLineItemRepository;
        private readonly Func<IModelRepository> _fetchModelRepository;
        private readonly Func<IModuleRepository> _fetchModuleRepository;
        private readonly Func<IUserRepository> _fetchUserRepository;
        private readonly Func<IWorkspaceRepository> _fetchWorkspaceRepository;
        private readonly Func<IViewRepository> _fetchViewRepository;

        /// <summary>
        /// No factory is invoked here; only wrappers are created and the settings stream is
        /// subscribed, so construction stays cheap whatever the dependencies cost to build.
        /// </summary>
        public KernelFacade(
            Func<IGroupSyncController> groupSyncControllerFactory,
            Func<INamedRangeRepository> namedRangeRepositoryFactory,
            Func<ICellRepository> cellRepositoryFactory,
            Func<ISheetRepository> sheetRepository,
            Func<CellFactory> cellFactoryFactory,
            Func<IConnectedWorksheetRepository> connectedWorksheetRepositoryFactory,
            Func<IConnectionGroupTracker> connectionGroupTrackerFactory,
            Func<IReactiveMessageQueue> reactiveMessageQueueFactory,
            Func<ISubject<User>> userStreamFactory,
            Func<ExcelTaskPaneManager> excelTaskPaneManagerFactory,
            Func<ITaskPaneFactory> taskPaneFactoryFactory,
            Func<IAuthenticationSsoRepository> authenticationSsoRepositoryFactory,
            Func<IAuthenticationBasicRepository> authenticationBasicRepositoryFactory,
            Func<IUserRepository> userRepositoryFactory,
            IObservable<IDataSourceSettings> selectedDataSourceStream,
            Func<IProxyResolver> proxyResolverFactory,
            Func<ISheetTabStyleController> sheetTabStyleControllerFactory,
            Func<TenantLoggingFeatureToggle> tenantLoggingFeatureToggleFactory,
            Func<ICellDataRepository> fetchCellDataRepository,
            Func<IDimensionRepository> fetchDimensionRepository,
            Func<IDimensionMemberRepository> fetchDimensionMemberRepository,
            Func<ILineItemRepository> fetchLineItemRepository,
            Func<IModelRepository> fetchModelRepository,
            Func<IModuleRepository> fetchModuleRepository,
            Func<IUserRepository> fetchUserRepository,
            Func<IWorkspaceRepository> fetchWorkspaceRepository,
            Func<IViewRepository> fetchViewRepository
        )
        {
            // Stored as given for the Fetch methods; whether each call returns a new or shared
            // instance is up to the delegate supplied.
            _fetchCellDataRepository = fetchCellDataRepository;
            _fetchDimensionRepository = fetchDimensionRepository;
            _fetchDimensionMemberRepository = fetchDimensionMemberRepository;
            _fetchLineItemRepository = fetchLineItemRepository;
            _fetchModelRepository = fetchModelRepository;
            _fetchModuleRepository = fetchModuleRepository;
            _fetchUserRepository = fetchUserRepository;
            _fetchWorkspaceRepository = fetchWorkspaceRepository;
            _fetchViewRepository = fetchViewRepository;

            // The Lazy constructor that takes only a factory uses the thread-safe
            // execution-and-publication mode, so concurrent first reads run the factory once, and
            // an exception thrown by the factory is cached and rethrown on later reads.
            _tenantLoggingFeatureToggle = new Lazy<TenantLoggingFeatureToggle>(tenantLoggingFeatureToggleFactory);
            _groupSyncController = new Lazy<IGroupSyncController>(groupSyncControllerFactory);
            _namedRangeRepository = new Lazy<INamedRangeRepository>(namedRangeRepositoryFactory);
            _cellRepository = new Lazy<ICellRepository>(cellRepositoryFactory);
            _sheetRepository = new Lazy<ISheetRepository>(sheetRepository);
            _cellFactory = new Lazy<CellFactory>(cellFactoryFactory);
            // The backing field for this wrapper is declared below the properties rather than with
            // the other fields.
            _connectedWorksheetRepository = new Lazy<IConnectedWorksheetRepository>(connectedWorksheetRepositoryFactory);
            _connectionGroupTracker = new Lazy<IConnectionGroupTracker>(connectionGroupTrackerFactory);
            _reactiveMessageQueue = new Lazy<IReactiveMessageQueue>(reactiveMessageQueueFactory);
            _userStream = new Lazy<ISubject<User>>(userStreamFactory);
            _excelTaskPaneManager = new Lazy<ExcelTaskPaneManager>(excelTaskPaneManagerFactory);
            _taskPaneFactory = new Lazy<ITaskPaneFactory>(taskPaneFactoryFactory);
            // These three initial wrappers are replaced the first time the selected data-source
            // stream emits a value.
            _authenticationSsoRepository = new Lazy<IAuthenticationSsoRepository>((authenticationSsoRepositoryFactory));
            _authenticationBasicRepository =
                new Lazy<IAuthenticationBasicRepository>((authenticationBasicRepositoryFactory));
            _userRepository = new Lazy<IUserRepository>((userRepositoryFactory));
            _proxyResolver = new Lazy<IProxyResolver>(proxyResolverFactory);
            _sheetTabStyleController = new Lazy<ISheetTabStyleController>(sheetTabStyleControllerFactory);
            
            // this is only needed when we switch from staging to integration or other
            // if we do not have this you will use the IAM or staging endpoints
            selectedDataSourceStream.Subscribe(o =>
            {
                // The emitted settings value is ignored; the new wrappers only make the next
                // property read call the factories again, so the rebuilt repositories can resolve
                // against the newly selected data source. Instances that callers already took from
                // the properties are not replaced and keep their earlier setup.
                _userRepository = new Lazy<IUserRepository>((userRepositoryFactory));
                _authenticationSsoRepository = new Lazy<IAuthenticationSsoRepository>((authenticationSsoRepositoryFactory));
                _authenticationBasicRepository =
                    new Lazy<IAuthenticationBasicRepository>((authenticationBasicRepositoryFactory));
            });
        }

        /// <summary>
        /// This is used to set the QUATAVIO Server, when able.
        /// </summary>
        public string QuatavioServer { get; set; }

        /// <summary>
        /// Each property returns Lazy.Value: the first read runs the factory, and later reads
        /// return that same instance.
        /// </summary>
        public ISheetTabStyleController SheetTabStyleController => _sheetTabStyleController.Value;
        public IGroupSyncController GroupSyncController => _groupSyncController.Value;
        public INamedRangeRepository NamedRangeRepository => _namedRangeRepository.Value;
        public ICellRepository CellRepository => _cellRepository.Value;
        public ISheetRepository SheetRepository => _sheetRepository.Value;
        public CellFactory CellFactory => _cellFactory.Value;

        public IConnectionGroupTracker ConnectionGroupTracker => _connectionGroupTracker.Value;
        public IReactiveMessageQueue ReactiveMessageQueue => _reactiveMessageQueue.Value;
        public ISubject<User> UserStream => _userStream.Value;
        public ExcelTaskPaneManager ExcelTaskPaneManager => _excelTaskPaneManager.Value;
        public ITaskPaneFactory TaskPaneFactory => _taskPaneFactory.Value;
        /// <summary>
        /// Unlike the properties above, these three can return a different instance after a
        /// data-source change. For example, a read before any selection change gets instance A;
        /// after the stream emits, the next read builds instance B, while code still holding A
        /// keeps using it.
        /// </summary>
        public IAuthenticationSsoRepository AuthenticationSsoRepository => _authenticationSsoRepository.Value;
        public IAuthenticationBasicRepository AuthenticationBasicRepository => _authenticationBasicRepository.Value;
        public IUserRepository UserRepository => _userRepository.Value;
        public IProxyResolver ProxyResolver => _proxyResolver.Value;
        public TenantLoggingFeatureToggle TenantLoggingFeatureToggle => _tenantLoggingFeatureToggle.Value;

        /// <summary>
        /// Built on first read and kept for the life of this object, because the data-source
        /// subscription does not reset this wrapper.
        /// </summary>
        public IConnectedWorksheetRepository ConnectedWorksheetRepository => _connectedWorksheetRepository.Value;
        private readonly Lazy<IConnectedWorksheetRepository> _connectedWorksheetRepository;


        /// <summary>
        /// Invokes the stored delegate on every call, so callers that need one consistent
        /// repository should keep the returned reference instead of fetching again.
        /// </summary>
        public ICellDataRepository FetchCellDataRepository()
        {
            return _fetchCellDataRepository();
        }

        public IDimensionRepository FetchDimensionRepository()
        {
            return _fetchDimensionRepository();
        }

        public IDimensionMemberRepository FetchDimensionMemberRepository()
        {
            return _fetchDimensionMemberRepository();
        }

        public ILineItemRepository FetchLineItemRepository()
        {
            return _fetchLineItemRepository();
        }

        public IModelRepository FetchModelRepository()
        {
            return _fetchModelRepository();
        }

        public IModuleRepository FetchModuleRepository()
        {
            return _fetchModuleRepository();
        }

        /// <summary>
        /// Goes straight to the fetch delegate and ignores the cached wrapper behind
        /// UserRepository, so the data-source reset has no effect here.
        /// </summary>
        public IUserRepository FetchUserRepository()
        {
            return _fetchUserRepository();
        }

        public IWorkspaceRepository FetchWorkspaceRepository()
        {
            return _fetchWorkspaceRepository();
        }

        /// <summary>
        /// Like the other Fetch methods, this returns whatever the delegate gives on each call,
        /// with no caching in this class.
        /// </summary>
        public IViewRepository FetchViewRepository()
        {
            return _fetchViewRepository();
        }
    }
}
#pragma warning restore 612
