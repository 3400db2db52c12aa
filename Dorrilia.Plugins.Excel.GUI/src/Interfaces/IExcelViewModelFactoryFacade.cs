/*
 * Adds four Excel-specific factories to IViewModelFactoryFacade, for workbook upgrade, update
 * prompts, the about dialog and workbook backup, so a consumer can take one facade instead of each
 * factory.
 */
using Dorrilia.Core.WPF.UI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Interfaces.Factories;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IExcelViewModelFactoryFacade : IViewModelFactoryFacade
    {
        IWorkbookUpgradeViewModelFactory WorkbookUpgradeViewModelFactory { get; }
        IUpdateAvailablePromptViewModelFactory UpdateAvailablePromptViewModelFactory { get; }
        IAboutDialogViewModelFactory AboutDialogViewModelFactory { get; }
        IWorkbookBackupDialogViewModelFactory WorkbookBackupDialogViewModelFactory { get; }
    }
}
