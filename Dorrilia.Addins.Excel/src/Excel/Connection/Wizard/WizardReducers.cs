/*
 * Holds the wizard's fixed step list, its initial states, and the two reducers that fold actions
 * into them. WizardReducer runs the connect, select, filter and warning sub-reducers on every
 * action. It then applies its own step, reset and cancellation logic. Finally it builds a new
 * WizardState holding the sub-results and any change to OnError. WizardUIReducer covers view-only
 * state: the select UI, the model and module filters, and which dimension panel is expanded.
 * Cancel and Finish reset the states of both reducers.
 */
using System.Linq;
using System.Threading;

using Dorrilia.Addins.Excel.Dorrilia.Actions;
using Dorrilia.Addins.Excel.Connection.Dialogs;
using Dorrilia.Addins.Excel.Connection.Wizard.Connect;
using Dorrilia.Addins.Excel.Connection.Wizard.Filter;
using Dorrilia.Addins.Excel.Connection.Wizard.Select;
using Dorrilia.Addins.Excel.Connection.Wizard.States;
using Dorrilia.Addins.Excel.Navigation;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Connection.Wizard
{
    public static class WizardReducers
    {
        /// <summary>
        /// Index 0 is an empty placeholder, so CurrentStep 1 is Connect and 2 is Pivot. The
        /// selectors index this list directly by CurrentStep.
        /// </summary>
        private static readonly System.Collections.Generic.List<WizardStep> WizardSteps = new System.Collections.Generic.List<WizardStep>
        {
            new WizardStep(string.Empty, string.Empty, string.Empty),
            new WizardStep("Connect", "Please select a workspace, model and module before proceeding.",
                "/Connection/Wizard/Connect/ConnectView.xaml"),
            new WizardStep("Pivot", "Please filter and pivot your data.", "/Connection/Wizard/Select/Views/PivotView.xaml")
        };

        /// <summary>
        /// Starts at step 0 with no connection id. Finish and Cancel return the wizard to this same
        /// instance, including its token source.
        /// </summary>
        public static WizardState InitialWizardState = new WizardState(null, "Connection Wizard", WizardSteps, 0, false, ConnectReducers.InitialConnectState, SelectReducers.InitialSelectState, FilterReducers.InitialFilterState, PivotWarningReducers.InitialWarningState, new CancellationTokenSource(), false);

        public static Reducer<WizardState> WizardReducer = new Reducer<WizardState>((previousState, action) =>
        {
            // The sub-reducers run first on the previous sub-states for every action, and the
            // branches below may discard their results.
            var state = previousState ?? InitialWizardState;
            var connectState = ConnectReducers.ConnectReducer(state.Connect, action);
            var selectState = SelectReducers.SelectReducer(state.Select, action);
            var filterState = FilterReducers.FilterReducer(state.Filter, action);
            var warningState = PivotWarningReducers.WarningReducer(state.Warning, action);

            // Opening the wizard sets the connection, the step and the pivot-only flag, and swaps
            // in a new, uncancelled token source.
            if (action is ShowConnectionWizardAction showConnectionWizardAction)
                state = new WizardState(state, new
                {
                    ConnectionId = showConnectionWizardAction.Connection?.Id,
                    CurrentStep = showConnectionWizardAction.WizardStep,
                    PivotPanelStepOnly = showConnectionWizardAction.PivotPanelStepOnly,
                    CancelApiCallsTokenSrc = new CancellationTokenSource()
                });
            else if (action is NextStepAction)
                state = new WizardState(state, new { CurrentStep = state.CurrentStep + 1 });
            else if (action is PreviousStepAction)
                state = new WizardState(state, new { CurrentStep = state.CurrentStep - 1 });
            else if (action is FinishAction)
            {
                // Finish throws away the sub-reducer results computed above and restores every
                // initial state.
                state = InitialWizardState;
                selectState = SelectReducers.InitialSelectState;
                connectState = ConnectReducers.InitialConnectState;
                filterState = FilterReducers.InitialFilterState;
                warningState = PivotWarningReducers.InitialWarningState;
            }
            else if (action is CancelAction)
            {
                // The current token source is cancelled before the reset, because the assignment
                // below drops the only reference to it.
                state.CancelApiCallsTokenSrc.Cancel(true);
                state = InitialWizardState;
                selectState = SelectReducers.InitialSelectState;
                connectState = ConnectReducers.InitialConnectState;
                filterState = FilterReducers.InitialFilterState;
                warningState = PivotWarningReducers.InitialWarningState;
            }

            // Failure and module-success actions also set OnError alongside the sub-reducer results.
            return (action is GetWorkspacesFailedAction || action is GetModelsFailedAction || action is GetModuleFailedAction)
                ? new WizardState(state, new { Connect = connectState, Select = selectState, Filter = filterState, Warning = warningState, OnError = true })
                : (action is GetModuleSuccessAction
                    ? new WizardState(state, new { Connect = connectState, Select = selectState, Filter = filterState, Warning = warningState, OnError = false })
                : new WizardState(state, new { Connect = connectState, Select = selectState, Filter = filterState, Warning = warningState }));
        });

        public static WizardUIState InitialWizardUIState = new WizardUIState(SelectReducers.InitialSelectUiState, "", "", 0);

        public static Reducer<WizardUIState> WizardUIReducer = new Reducer<WizardUIState>((previousState, action) =>
        {
            previousState = previousState ?? InitialWizardUIState;
            // The checks run in order and the first match wins, so a select action only updates
            // SelectUI.
            if (action is Select.Actions.ISelectAction)
                return new WizardUIState(previousState, new { SelectUI = SelectReducers.SelectUiReducer(previousState.SelectUI, action) });
            if (action is CancelAction || action is FinishAction)
                return InitialWizardUIState;
            if (action is Connect.Actions.FilterModelsAction filterModelsAction)
                return new WizardUIState(previousState, new {FilterModels = filterModelsAction.Filter});
            if (action is Connect.Actions.FilterModulesAction filterModulesAction)
                return new WizardUIState(previousState, new { FilterModules = filterModulesAction.Filter });
            if (action is ExpandPanelAction expandPanelAction)
            {
                // This toggles the panel. With ExpandedDimension 42, the id "42" gives "" and
                // collapses the panel to 0, while "7" expands dimension 7. A non-numeric id makes
                // long.Parse throw.
                var expandedDimension = expandPanelAction.DimensionId == previousState.ExpandedDimension.ToString() ? "" : expandPanelAction.DimensionId;
                return new WizardUIState(previousState, new {ExpandedDimension = string.IsNullOrWhiteSpace(expandedDimension) ? 0 : long.Parse(expandedDimension) });
            }
            // Any other action returns the previous UI state unchanged.
            return previousState;
        });
    }
}
