/*
 * Reduces connect-wizard actions into a fresh ConnectState, built from the previous state plus an
 * anonymous object naming the fields each action sets. Choices cascade downward: picking a
 * workspace clears the model and module, and picking a model clears the module, so a module chosen
 * earlier is not kept after a change higher up. Opening the wizard seeds the state from an
 * existing connection when one is given.
 */
using Dorrilia.Addins.Excel.Connection.Wizard.Connect.Actions;
using Dorrilia.Addins.Excel.Navigation;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Connection.Wizard.Connect
{
    public static class ConnectReducers
    {
        public static Reducer<ConnectState> ConnectReducer = (previousState, action) =>
        {
            // A null state, as on the first dispatch, is replaced by the shared initial state
            // before any action is applied.
            previousState = previousState ?? ConnectReducers.InitialConnectState;

            if (action is SetConnectionNameAction)
            {
                var name = ((SetConnectionNameAction) action).Name;

                return new ConnectState(
                    previousState,
                    new
                    {
                        Name = name
                    }
                );
            }
            else if (action is SelectWorkspaceAction)
            {
                var wsid = ((SelectWorkspaceAction) action).WsId;
                
                // Guid.Empty and -1 mark no selection; ConnectPageSelector needs ModuleId above
                // zero, so after a workspace change the page reports incomplete until a module is
                // picked again.
                return new ConnectState(
                    previousState,
                    new
                    {
                        WorkspaceId = wsid,
                        ModelId = System.Guid.Empty,
                        ModuleId = -1
                    }
                );
            }
            else if (action is SelectModelAction)
            {
                var modelId = ((SelectModelAction) action).ModelId;
                
                return new ConnectState(
                    previousState,
                    new
                    {
                        ModelId = modelId,
                        ModuleId = -1
                    }
                );
            }
            else if (action is SelectModuleAction)
            {
                var moduleId = ((SelectModuleAction) action).ModuleId;
                var moduleName = ((SelectModuleAction) action).ModuleName;
               
                return new ConnectState(
                    previousState,
                    new
                    {
                        ModuleId = moduleId,
                        ModuleName = moduleName
                    }
                );
            }
            else if (action is ShowConnectionWizardAction)
            {
                var connection = ((ShowConnectionWizardAction) action).Connection;
                var selectedRange = ((ShowConnectionWizardAction) action).StartingCell;

                // Editing an existing connection copies its name, ids and cell; its StartingCell
                // wins, and the cell carried by the action is used only when the connection has
                // none.
                if (connection != null)
                {
                    return new ConnectState(
                        previousState,
                        new
                        {
                            Name = connection.Name,
                            WorkspaceId = connection.WorkspaceId,
                            ModuleId = connection.ModuleId,
                            ModelId = connection.ModelId,
                            StartingCell = connection.StartingCell ?? selectedRange
                        }
                    );
                }
                else
                {
                    return new ConnectState(
                        previousState,
                        new
                        {
                            StartingCell = ((ShowConnectionWizardAction) action).StartingCell
                        }
                    );
                }
            }
            else
            {
                // Unrecognised actions, including the filter actions, return the same state
                // instance.
                return previousState;
            }
        };

        /// <summary>
        /// Declared after the reducer, but the reducer reads it only when it runs, so static field
        /// initialisation order does not leave it null there.
        /// </summary>
        public static ConnectState InitialConnectState = new ConnectState();
    }
}
