/*
 * Bundles seven view-model factories into one object, so a consumer can depend on a single facade
 * instead of receiving each factory separately. The constructor only copies each argument into the
 * get-only property of the same type. It calls none of them and checks none for null, so a missing
 * factory shows up only when a consumer reads that property and calls through it.
 */
namespace Dorrilia.Plugins.Excel.GUI.Factories
{
    using Dorrilia.Integrations.Authentication.UI.Interfaces;
    using Dorrilia.Integrations.Common.UI.Interfaces;
    using Dorrilia.Plugins.Excel.GUI.Interfaces;
    using Dorrilia.Plugins.Excel.GUI.Interfaces.Factories;
    using Core.WPF.UI.Interfaces;

    public class ExcelViewModelFactoryFacade : IExcelViewModelFactoryFacade
    {
        /// <summary>
        /// The properties are get-only, so this constructor is the only place they are set, and the
        /// facade keeps the same seven factories for its whole lifetime. The order of the
        /// assignments has no effect.
        /// </summary>
        public ExcelViewModelFactoryFacade(
            IRemapConnectionsViewModelFactory remapConnectionsViewModelFactory,
            IWorkbookUpgradeViewModelFactory workbookUpgradeViewModelFactory,
            IUpdateAvailablePromptViewModelFactory updateAvailablePromptViewModelFactory,
            IAboutDialogViewModelFactory aboutDialogViewModelFactory,
            IWorkbookBackupDialogViewModelFactory workbookBackupDialogViewModelFactory,
            IUniversalLoginDialogViewModelFactory universalLoginDialogViewModelFactory,
            IUniversalLogoutDialogViewModelFactory universalLogoutDialogViewModelFactory)
        {
            this.RemapConnectionsViewModelFactory = remapConnectionsViewModelFactory;
            this.WorkbookUpgradeViewModelFactory = workbookUpgradeViewModelFactory;
            this.UpdateAvailablePromptViewModelFactory = updateAvailablePromptViewModelFactory;
            this.AboutDialogViewModelFactory = aboutDialogViewModelFactory;
            this.WorkbookBackupDialogViewModelFactory = workbookBackupDialogViewModelFactory;
            this.UniversalLoginDialogViewModelFactory = universalLoginDialogViewModelFactory;
            this.UniversalLogoutDialogViewModelFactory = universalLogoutDialogViewModelFactory;
        }

        /// <summary>
        /// The properties are declared in a different order from the constructor parameters, so
        /// match them by type, not by position.
        /// </summary>
        public IRemapConnectionsViewModelFactory RemapConnectionsViewModelFactory { get; }

        public IUniversalLoginDialogViewModelFactory UniversalLoginDialogViewModelFactory { get; }

        public IUniversalLogoutDialogViewModelFactory UniversalLogoutDialogViewModelFactory { get; }

        public IWorkbookUpgradeViewModelFactory WorkbookUpgradeViewModelFactory { get; }

        public IUpdateAvailablePromptViewModelFactory UpdateAvailablePromptViewModelFactory { get; }

        public IAboutDialogViewModelFactory AboutDialogViewModelFactory { get; }

        public IWorkbookBackupDialogViewModelFactory WorkbookBackupDialogViewModelFactory { get; }
    }
}
