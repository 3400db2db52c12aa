/*
 * Defines the actions that open and close the connection wizard and the task pane, plus creators
 * that build them. ShowConnectionWizard returns an async action. It first dispatches the show
 * action and, only on step 1, then awaits a workspace fetch. The navigation reducer switches its
 * visibility flags on these action types.
 */
using System;
using System.Collections.Generic;
using Dorrilia.Addins.Excel.Dorrilia;
using Dorrilia.Addins.Excel.Connection.Actions;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Connection.Wizard;
using Dorrilia.Addins.Excel.Connection.Wizard.Connect;
using Dorrilia.Addins.Excel.Connection.Wizard.Connect.Actions;
using Dorrilia.Addins.Excel.Connection.Wizard.Filter;
using Dorrilia.Addins.Excel.Connection.Wizard.Select;
using Dorrilia.Addins.Excel.Connection.Wizard.Select.Actions;
using Dorrilia.Addins.Excel.Connection.Wizard.States;
using Dorrilia.Addins.Excel.Import.Conflict;
using Dorrilia.Addins.Excel.Ribbon.About;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Addins.Excel.TaskPane.PageSelectors.Actions;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Navigation
{
    public static class NavigationActions
    {
        public static HideConnectionWizardAction HideConnectionWizard(bool manually)
        {
            return new HideConnectionWizardAction(manually);
        }

        public static HideTaskPaneAction HideTaskPane()
        {
            return new HideTaskPaneAction();
        }

        /// <summary>
        /// With the defaults, the wizard opens on step 1 with no connection or starting cell, and
        /// workspaces are loaded. Passing wizardStep 2 opens the wizard without fetching
        /// workspaces.
        /// </summary>
        public static AsyncAction<AppState> ShowConnectionWizard(ConnectionModel connection = null,
            List<string> startingCell = null, int wizardStep = 1)
        {
            return new AsyncAction<AppState>(async (dispatch, getState) =>
            {
                //Show Connections Wizard. 
                dispatch(new ShowConnectionWizardAction(connection, startingCell, wizardStep));
                // Steps other than 1 reuse whatever workspaces the state already holds. The fetch
                // goes through Store.Instance rather than the dispatch delegate, and it is
                // awaited, so the async action completes only after the fetch does.
                if (wizardStep == 1)
                {
                    //Get Workspaces.
                    await Store.Instance.Dispatch(DorriliaActions.GetWorkspaces());
                }
                return;
            });
        }
    }

    /// <summary>
    /// Show Connections Wizard action.
    /// </summary>
    public class ShowConnectionWizardAction : IAction
    {
        public ConnectionModel Connection { get; private set; }
        public List<string> StartingCell { get; private set; }
        public int WizardStep { get; private set; }
        public bool PivotPanelStepOnly { get; private set; }

        public ShowConnectionWizardAction(ConnectionModel connection = null, List<string> startingCell = null,
            int wizardStep = 1)
        {
            Connection = connection;
            StartingCell = startingCell;
            WizardStep = wizardStep;
            // Only step 2 sets this flag; steps 1 and 3 leave it false.
            PivotPanelStepOnly = wizardStep == 2;
        }
    }

    /// <summary>
    /// Hide Connections Wizard action.
    /// </summary>
    public class HideConnectionWizardAction : IAction
    {
        /// <summary>
        /// The navigation reducer copies this value into NavigationState.CloseManually when the
        /// wizard is hidden.
        /// </summary>
        public bool CloseManually { get; private set; }

        /// <summary>
        /// A parameterless hide counts as not closed manually.
        /// </summary>
        public HideConnectionWizardAction() : this(false)
        {
        }

        public HideConnectionWizardAction(bool manually)
        {
            CloseManually = manually;
        }
    }

    /// <summary>
    /// Show TaskPane action.
    /// </summary>
    public class ShowTaskPaneAction : IAction
    {
    }

    /// <summary>
    /// Hide TaskPane action.
    /// </summary>
    public class HideTaskPaneAction : IAction
    {
    }
}
