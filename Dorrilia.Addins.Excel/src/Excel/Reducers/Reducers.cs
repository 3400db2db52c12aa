/*
 * AppReducer builds a fresh AppState on every action by running eight slice reducers, each given
 * its slice of the previous state and the action. UIReducer owns the UI flags. It covers the
 * shared overlay, enabling pickers around workspace, model, module and view loads, loading
 * spinners, the ribbon switch, and list-cell selection. It hands wizard-related actions to
 * WizardUIReducer. Each branch returns a new UIState that copies the previous one with named
 * overrides. The first matching check wins, and unmatched actions return the previous state
 * unchanged.
 */
using System;
using Dorrilia.Addins.Excel.Dorrilia;
using Dorrilia.Addins.Excel.Dorrilia.Actions;
using Dorrilia.Addins.Excel.Authentication;
using Dorrilia.Addins.Excel.Authentication.Actions;
using Dorrilia.Addins.Excel.Components.Actions;
using Dorrilia.Addins.Excel.Connection;
using Dorrilia.Addins.Excel.Connection.Wizard;
using Dorrilia.Addins.Excel.Connection.Wizard.Connect.Actions;
using Dorrilia.Addins.Excel.Connection.Wizard.Filter;
using Dorrilia.Addins.Excel.Connection.Wizard.Select.Actions;
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Import.Reducers;
using Dorrilia.Addins.Excel.Navigation;
using Dorrilia.Addins.Excel.Ribbon;
using Dorrilia.Addins.Excel.Ribbon.About;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Addins.Excel.TaskPane.ListCell.Actions;
using Dorrilia.Addins.Excel.TaskPane.ListCell.State;
using Dorrilia.Addins.Excel.TaskPane.PageSelectors.Actions;
using Dorrilia.Addins.Excel.Versions;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Reducers
{
    public static class Reducers
    {
        /// <summary>
        /// AppState Reducer
        /// </summary>
        public static Reducer<AppState> AppReducer =
            new Reducer<AppState>((previousState, action) => new AppState(
                UIReducer(previousState?.Ui, action),
                NavigationReducers.NavigationReducer(previousState?.Navigation, action),
                AuthenticationReducers.AuthenticationReducer(previousState?.Authentication, action),
                DorriliaReducers.DorriliaReducer(previousState?.Dorrilia, action),
                WizardReducers.WizardReducer(previousState?.Wizard, action),
                ConnectionReducers.ConnectionReducer(previousState?.Connection, action),
                ImportReducers.ImportReducer(previousState?.Import, action),
                VersionsReducers.VersionsReducer(previousState?.Versions, action)
            ));


        /// <summary>
        /// UIState initial state.
        /// </summary>
        public static UIState InitialUIState = new UIState(
            false,
            false,
            false,
            false,
            false,
            false,
            false,
            false,
            false,
            true,
            WizardReducers.InitialWizardUIState,
            (SelectCellUIState) null);

        /// <summary>
        /// UIState Reducer.
        /// </summary>
        public static Reducer<UIState> UIReducer =
            new Reducer<UIState>((previousState, action) =>
            {
                // Null on the first dispatch, when AppReducer passes a missing Ui slice.
                previousState = previousState ?? InitialUIState;

                //Authentication UI state.
                if (action is ShowAuthenticateAction)
                {
                    // ShowOverlay is a single flag shared by authentication, About and queries.
                    // Whichever show or hide action comes last decides its value.
                    return new UIState(
                        previousState,
                        new { ShowOverlay = true });
                }

                //About UI state.
                if (action is ShowAboutAction)
                {
                    return new UIState(
                        previousState,
                        new { ShowOverlay = true });
                }

                if (action is HideAuthenticateAction)
                {
                    return new UIState(
                        previousState,
                        new { ShowOverlay = false });
                }

                //About UI state.
                if (action is HideAboutAction)
                {
                    return new UIState(
                        previousState,
                        new { ShowOverlay = false });
                }

                //Workspaces UI state.
                if (action is GetWorkspacesRequestAction)
                {
                    // A workspace request disables all three pickers, because models and modules
                    // depend on the chosen workspace. Success or failure re-enables only
                    // workspaces; the models and modules pickers are re-enabled by their own
                    // loads.
                    return new UIState(
                        previousState,
                        new { WorkspacesEnabled = false, ModelsEnabled = false, ModulesEnabled = false });
                }

                if (action is GetWorkspacesSuccessAction ||
                    action is GetWorkspacesFailedAction)
                {
                    return new UIState(
                        previousState,
                        new { WorkspacesEnabled = true });
                }

                //Models UI state.
                if (action is GetModelsRequestAction)
                {
                    // Same pattern as workspaces: disabled while loading, and re-enabled on either
                    // success or failure.
                    return new UIState(
                        previousState,
                        new { ModelsEnabled = false });
                }

                if (action is GetModelsSuccessAction ||
                    action is GetModelsFailedAction)
                {
                    return new UIState(
                        previousState,
                        new { ModelsEnabled = true });
                }

                //Modules UI state.
                if (action is GetModulesRequestAction)
                {
                    return new UIState(
                        previousState,
                        new { ModulesEnabled = false });
                }

                if (action is GetModulesSuccessAction ||
                    action is GetModulesFailedAction)
                {
                    return new UIState(
                        previousState,
                        new { ModulesEnabled = true });
                }

                //Views UI state.
                if (action is GetModuleRequestAction ||
                    action is GetModuleFailedAction)
                {
                    // Unlike the other pickers, a failed module load leaves views disabled. Only a
                    // successful load enables them.
                    return new UIState(
                        previousState,
                        new { ViewsEnabled = false });
                }

                if (action is GetModuleSuccessAction)
                {
                    return new UIState(
                        previousState,
                        new { ViewsEnabled = true });
                }
                //Toggle Ribbon
                if (action is ToggleRibbonButtonStatusAction)
                {
                    // The ribbon switch takes the Enabled value carried by the action, so the same
                    // action can enable or disable the ribbon.
                    var toggleRibbonButtonStatusActionAction = (ToggleRibbonButtonStatusAction) action;
                    return new UIState(
                        previousState,
                        new { RibbonEnabled = toggleRibbonButtonStatusActionAction.Enabled });
                }

                //Query State
                if (action is QueryRequestAction)
                {
                    // The overlay blocks the UI while a query runs. Either a success or a failure
                    // result removes it.
                    return new UIState(
                        previousState,
                        new { ShowOverlay = true });
                }

                if (action is QueryDataSuccessAction ||
                    action is QueryDataFailedAction)
                {
                    return new UIState(
                        previousState,
                        new { ShowOverlay = false });
                }

                //Select Cell State
                if (action is SelectPageAction)
                {
                    // Selecting a page enables the list cell but does not show the select-cell
                    // panel.
                    return new UIState(
                        previousState,
                        new { ListCellEnabled = true });
                }

                if (action is UnselectListCellAction)
                {
                    // Hiding keeps the last SelectCellUIState, and only the visibility flag
                    // changes.
                    return new UIState(
                        previousState,
                        new { ShowSelectCell = false });
                }

                if (action is StartSpinAction)
                {
                    // If the spinner matches none of the three values, no branch returns here and
                    // the action falls through to the remaining checks.
                    var spinnerAction = action as StartSpinAction;
                    if (spinnerAction.Spinner.Equals(SpinActions.Spinners.Workspace))
                    {
                        return new UIState(previousState, new { WorkspacesLoading = true });
                    }
                    else if (spinnerAction.Spinner.Equals(SpinActions.Spinners.Model))
                    {
                        return new UIState(previousState, new { ModelsLoading = true });
                    }
                    else if (spinnerAction.Spinner.Equals(SpinActions.Spinners.Module))
                    {
                        return new UIState(previousState, new { ModulesLoading = true });
                    }
                }

                if (action is StopSpinAction)
                {
                    // Mirrors the start branch, clearing the same loading flag that
                    // StartSpinAction set.
                    var spinnerAction = action as StopSpinAction;
                    if (spinnerAction.Spinner.Equals(SpinActions.Spinners.Workspace))
                    {
                        return new UIState(previousState, new { WorkspacesLoading = false });
                    }
                    else if (spinnerAction.Spinner.Equals(SpinActions.Spinners.Model))
                    {
                        return new UIState(previousState, new { ModelsLoading = false });
                    }
                    else if (spinnerAction.Spinner.Equals(SpinActions.Spinners.Module))
                    {
                        return new UIState(previousState, new { ModulesLoading = false });
                    }
                }

                if (action is SelectListCellAction)
                {
                    var selectCellAction = action as SelectListCellAction;

                    // Captures the selected cell's row, column, members, dimension and current
                    // value, and shows the select-cell panel in the same step.
                    var selectCellUIState = new SelectCellUIState(
                        selectCellAction.Row,
                        selectCellAction.Column,
                        selectCellAction.Members,
                        selectCellAction.DimensionId,
                        selectCellAction.Value);

                    return new UIState(
                        previousState,
                        new { ShowSelectCell = true, SelectCellUIState = selectCellUIState });
                }

                if (action is ChangeListCellItemAction)
                {
                    var changeListCellItemAction = action as ChangeListCellItemAction;

                    // Copies the current select-cell state and replaces only Value with the new
                    // item's label. For example, choosing an item labelled "Q2" leaves the row and
                    // column unchanged and sets Value to "Q2".
                    var changedSelectCellAction = new SelectCellUIState(previousState.SelectCellUIState,
                        new { Value = changeListCellItemAction.newListCellItem.Label });

                    return new UIState(
                        previousState,
                        new { SelectCellUIState = changedSelectCellAction });
                }

                // These actions change the wizard's UI sub-state. The current wizardUI goes to
                // WizardUIReducer, and its result replaces wizardUI while the other UI flags stay
                // the same.
                if (action is ISelectAction ||
                    action is CancelAction ||
                    action is FinishAction ||
                    action is FilterModelsAction ||
                    action is FilterModulesAction ||
                    action is ExpandPanelAction
                )
                {
                    return new UIState(previousState, new { wizardUI = WizardReducers.WizardUIReducer(previousState.wizardUI, action) });
                }


                // Returning the same instance signals that nothing in the UI state changed.
                return previousState;
            });
    }
}
