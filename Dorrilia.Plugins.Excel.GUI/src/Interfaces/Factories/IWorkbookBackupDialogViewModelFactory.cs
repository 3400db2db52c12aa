/*
 * Creates and controls WorkbookBackupDialogViewModel instances. PopulateDataAsync fills a given
 * view model from a workbook proxy and three caller-supplied texts: the description, the continue
 * message and the backup-failed message. It completes with a bool.
 */
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Spreadsheet.Interfaces;
using System.Threading.Tasks;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces.Factories
{
    public interface IWorkbookBackupDialogViewModelFactory : IViewModelFactory<WorkbookBackupDialogViewModel>, IViewModelController<WorkbookBackupDialogViewModel>
    {
        Task<bool> PopulateDataAsync(WorkbookBackupDialogViewModel viewModel, IWorkbookProxy workbookProxy, string dialogDescription, string continueMessage, string backupFailedMessage);
    }
}
