/*
 * Reduces navigation actions to a NavigationState of visibility flags. Each handled action returns
 * a new state built from the previous one plus an anonymous object that overrides only the flags
 * it names. The first matching type check wins. Unhandled actions return the previous instance
 * unchanged. A null previous state, as on the first dispatch, is replaced by the initial state
 * with every flag false.
 */
using Dorrilia.Addins.Excel.Authentication.Actions;
using Dorrilia.Addins.Excel.Connection.Actions;
using Dorrilia.Addins.Excel.Connection.Wizard;
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Import.Conflict;
using Dorrilia.Addins.Excel.Ribbon.About;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Navigation
{
    public static class NavigationReducers
    {
        /// <summary>
        /// Each of the nine constructor flags starts false, so nothing is shown until an action
        /// sets a flag.
        /// </summary>
        public static NavigationState InitialNavigationState = new NavigationState(
            false,
            false,
            false,
            false,
            false,
            false,
            false,
            false,
            false);

        public static Reducer<NavigationState> NavigationReducer =
            new Reducer<NavigationState>((previousState, action) =>
            {
                // AppReducer passes null on the first dispatch, when no AppState exists yet.
                previousState = previousState ?? InitialNavigationState;

                //Task Pane.
                if (action is ShowTaskPaneAction)
                {
                    return new NavigationState(
                        previousState,
                        new { ShowTaskPane = true });
                }

                if (action is HideTaskPaneAction)
                {
                    return new NavigationState(
                        previousState,
                        new { ShowTaskPane = false });
                }

                //Authentication.
                if (action is ShowAuthenticateAction)
                {
                    return new NavigationState(
                        previousState,
                        new { ShowAuthentication = true });
                }

                if (action is HideAuthenticateAction)
                {
                    return new NavigationState(
                        previousState,
                        new { ShowAuthentication = false });
                }

                //About.
                if (action is ShowAboutAction)
                {
                    return new NavigationState(
                        previousState,
                        new { ShowAbout = true });
                }

                if (action is HideAboutAction)
                {
                    return new NavigationState(
                        previousState,
                        new { ShowAbout = false });
                }

                //Conflict.
                if (action is ShowConflictAction)
                {
                    return new NavigationState(
                        previousState,
                        new { ShowConflict = true });
                }

                if (action is HideConflictAction)
                {
                    return new NavigationState(
                        previousState,
                        new { ShowConflict = false });
                }

                //Show Connections Wizard.
                if (action is ShowConnectionWizardAction)
                {
                    // Opening the wizard resets CloseManually, so a value left by an earlier
                    // manual hide does not carry over into the new session.
                    return new NavigationState(
                        previousState,
                        new { ShowManageConnections = true, CloseManually = false });
                }

                //Hide Connections Wizard.
                if (action is HideConnectionWizardAction h)
                {
                    // The hide action's own CloseManually value is carried into the state.
                    return new NavigationState(
                        previousState,
                        new { ShowManageConnections = false, CloseManually = h.CloseManually });
                }

                // Creating a pivoted connection only raises a warning flag here. HideWarningAction
                // clears it together with the stale-metadata warning.
                if (action is CreatePivotedConnectionAction)
                {
                    return new NavigationState(
                        previousState,
                        new { ShowPivotWarning = true });
                }

                if (action is HideWarningAction)
                {
                    return new NavigationState(
                        previousState,
                        new { ShowMetadataStaleWarning = false, ShowPivotWarning = false });
                }

                // Finishing or cancelling the wizard closes it the same way as a non-manual hide.
                if (action is FinishAction || action is CancelAction)
                {
                    return new NavigationState(previousState, new { ShowManageConnections = false, CloseManually = false });
                }

                // The stale-metadata warning stays set until HideWarningAction clears it.
                if (action is QueryDataFailedStaleMetadataAction)
                {
                    return new NavigationState(previousState, new { ShowMetadataStaleWarning = true });
                }
                
                // Returning the same instance signals that nothing in navigation changed.
                return previousState;
            });
    }
}
