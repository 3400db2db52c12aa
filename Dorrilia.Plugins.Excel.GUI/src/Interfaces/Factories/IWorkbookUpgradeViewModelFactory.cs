/*
 * Creates and controls the same WorkbookBackupDialogViewModel type as the backup factory. Its
 * PopulateDataAsync, however, takes only the view model and workbook proxy, with no
 * caller-supplied texts.
 */
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Spreadsheet.Interfaces;
using System.Threading.Tasks;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces.Factories
{
    public interface IWorkbookUpgradeViewModelFactory : IViewModelFactory<WorkbookBackupDialogViewModel>, IViewModelController<WorkbookBackupDialogViewModel>
    {
        Task<bool> PopulateDataAsync(WorkbookBackupDialogViewModel viewModel, IWorkbookProxy workbookProxy);
    }
}
