/*
 * Bundles the window tracker, message queue, kernel facade, settings objects and view operation
 * provider into one read-only object. This lets them travel together to the operations that need
 * them.
 */
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Spreadsheet.Excel.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Classes
{
    /// <summary>
    /// The services and settings the pivot dialog's connection operations run with (AppController.PivotAndFilterAsync builds it per dialog).
    /// </summary>
    public class ConnectionOperationProvider
    {
        /// <summary>
        /// Stores each argument exactly as given, with no null checks. A missing service therefore
        /// surfaces only where its property is first used. Every property is get-only, so the set
        /// cannot change after construction.
        /// </summary>
        public ConnectionOperationProvider(IWindowTracker windowTracker, IReactiveMessageQueue messageQueue, IKernelFacade kernelFacade,
            IWorkbookSettings workbookSettings, IDeveloperSettings developerSettings, IEnvironmentSettings environment,
            IApplicationSettingsRepository applicationSettingsRepository, ViewOperationProvider viewOperationProvider)
        {
            WindowTracker = windowTracker;
            MessageQueue = messageQueue;
            KernelFacade = kernelFacade;
            WorkbookSettings = workbookSettings;
            DeveloperSettings = developerSettings;
            Environment = environment;
            ApplicationSettingsRepository = applicationSettingsRepository;
            ViewOperationProvider = viewOperationProvider;
        }

        public IWindowTracker WindowTracker { get; }
        public IReactiveMessageQueue MessageQueue { get; }
        public IKernelFacade KernelFacade { get; }
        public IWorkbookSettings WorkbookSettings { get; }
        public IDeveloperSettings DeveloperSettings { get; }
        public IEnvironmentSettings Environment { get; }
        public IApplicationSettingsRepository ApplicationSettingsRepository { get; }
        public ViewOperationProvider ViewOperationProvider { get; }
    }
}
