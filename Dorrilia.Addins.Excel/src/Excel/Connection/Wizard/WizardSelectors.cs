/*
 * Projects AppState into the wizard's view model. CurrentStep picks the step's title, description
 * and view path, and decides which navigation buttons are shown and enabled.
 */
using Dorrilia.Addins.Excel.Connection.Wizard.Connect;
using Dorrilia.Addins.Excel.Connection.Wizard.Select;
using Dorrilia.Addins.Excel.Selectors;
using Dorrilia.Addins.Excel.States;

namespace Dorrilia.Addins.Excel.Connection.Wizard
{
    public static class WizardSelectors
    {
        public static Selector<AppState, WizardViewModel> WizardSelector = new Selector<AppState, WizardViewModel>(state =>
        {
            var step = state.Wizard.CurrentStep;
            // The global busy flag or any one of the three spinners is enough to disable Finish.
            var isBusy = state.Ui.isBusy || state.Ui.ShowWorkspaceSpinner || state.Ui.ShowModelSpinner || state.Ui.ShowModuleSpinner;
            var isValid = false;
            var showPrevious = step > 1;
            var showNext = true;
            // Outside step 2, Finish only needs a connection id; step 2 replaces this rule with
            // the row-count result.
            var isFinishEnabled = !isBusy && state.Wizard.ConnectionId != null;

            var description = state.Wizard.Steps[step].Description;

            if (step == 1)
            {
                // Validity is computed only on step 1. It needs the connect selector to pass, no
                // failed load, and the module enabled; on every other step it stays false.
                isValid = ConnectSelectors.ConnectPageSelector(state.Wizard.Connect) && !state.Wizard.OnError && state.Ui.ModuleEnabled;
            } else if (step == 2)
            {
                var filterRowCount = SelectSelectors.SelectPageSelector(state.Wizard);
                isFinishEnabled = !isBusy && filterRowCount.Item1;
                // Item1 and the busy flag decide Finish; the over-limit text is shown only when Item1 is false and
                // the count is at least 1,000,000. For example 1234567 is shown as "1,234,567".
                if (!filterRowCount.Item1 && filterRowCount.Item2 >= 1000000)
                {
                    description =
                        string.Format("Your current selection will request {0:0,0} items, this exceeds the beta limit of 1,000,000. Please use the available filters to reduce your current selection before proceeding", filterRowCount.Item2);
                }
            }

            // Apart from showPrevious, one flag needs step above 1 and PivotPanelStepOnly false,
            // and the next two are step below 2 and step equal to 2.
            return new WizardViewModel(state.Wizard.Steps[step].Title, state.Wizard.Steps.ConvertAll(wizardStep => wizardStep.Title), step, state.Wizard.PivotPanelStepOnly, description, state.Wizard.Steps[step].Component, showPrevious, !state.Wizard.PivotPanelStepOnly && step > 1, isValid, step < 2, showNext, isFinishEnabled, step == 2);
        });
    }
}
