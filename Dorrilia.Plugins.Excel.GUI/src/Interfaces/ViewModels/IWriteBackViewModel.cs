using Dorrilia.CoreLib;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Plugins.Business.Connections;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using DynamicData.Binding;
using ReactiveUI;
using Splat;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces.ViewModels
{
    /// <summary>
    /// State and commands for the write-back pane. The Is*Changes flags each mark one running
    /// operation, and the controller derives IsBusy as their OR.
    /// </summary>
    public interface IWriteBackViewModel : IHasGuid, IReactiveObject, IEnableLogger
    {
        /// <summary>
        ///     The Dorrilia Connection for this Viewmodel
        /// </summary>
        DorriliaConnection Connection { get; }

        /// <summary>
        ///     The Excel Sheet ID that this is generated for
        /// </summary>
        long SheetId { get; }

        /// <summary>
        ///     Are we busy?
        /// </summary>
        bool IsBusy { get; set; }

        /// <summary>
        ///     Are we submitting these changes
        /// </summary>
        bool IsSubmittingChanges { get; set; }

        /// <summary>
        ///     Can we re-apply these changes - this is for when there was
        ///     an error in a send and refresh
        /// </summary>
        bool CanReApplyChanges { get; set; }

        /// <summary>
        ///     Are we re-applying these changes
        /// </summary>
        bool IsReApplyingChanges { get; set; }

        /// <summary>
        ///     Are we discarding these changes
        /// </summary>
        bool IsDiscardingChanges { get; set; }

        /// <summary>
        ///     The list of changes that are reported as a WriteBackViewModelException
        /// </summary>
        IObservableCollection<CellValueChangeViewModel> Changes { get; }

        /// <summary>
        ///     Command to navigate to the cell of the change
        /// </summary>
        IReactiveCommand NavigateToCellCommand { get; set; }

        /// <summary>
        ///     Command to commit the changes back to Dorrilia
        /// </summary>
        IReactiveCommand SubmitChangesCommand { get; set; }

        /// <summary>
        ///     Command ot re-apply changes in Excel
        /// </summary>
        IReactiveCommand ReApplyChangesCommand { get; set; }

        /// <summary>
        ///     Command to discard changes in Excel
        /// </summary>
        IReactiveCommand DiscardChangesCommand { get; set; }

        /// <summary>
        ///     Command to toggle whether a change is disabled
        /// </summary>
        IReactiveCommand DisableCellValueChangeCommand { get; set; }
    }
}
