/*
 * Reduces actions into PivotWarningState: a null previous state falls back to the shared
 * InitialWarningState, and CreatePivotedConnectionAction replaces the state with one holding its
 * wrapped create action. Any other action returns the previous instance unchanged.
 */
using Dorrilia.Addins.Excel.Connection.Actions;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Connection.Dialogs {
    public static class PivotWarningReducers {
        public static PivotWarningState InitialWarningState = new PivotWarningState();

        public static Reducer<PivotWarningState> WarningReducer = (previousState, action) => {
            PivotWarningState newState = previousState ?? InitialWarningState;

            switch (action) {
                case CreatePivotedConnectionAction c :
                    newState = new PivotWarningState(createConnectionAction: c.CreateConnectionAction);
                    break;
            }

            return newState;
        };
    }
}
