/*
 * Defines Redux actions that show or hide a loading spinner for one of three areas: workspace,
 * model or module. SpinActions.StartSpin and StopSpin wrap an enum value in the matching action
 * object. Two actions are equal only when they have the same exact runtime type and the same
 * Spinner value, so a start and a stop for one spinner never compare equal.
 */
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Components.Actions {
    public class StartSpinAction : IAction {
        public SpinActions.Spinners Spinner { get; private set;}

        public StartSpinAction(SpinActions.Spinners spinner) {
            Spinner = spinner;
        }
        
        public override bool Equals(object obj) {
            
            // If parameter is null or of another type return false.
            if (obj == null || GetType() != obj.GetType()) {
                return false;
            }
            // The exact type check above guarantees this cast succeeds; a subclass instance would
            // already have returned false.
            var p = (StartSpinAction)obj;

            return p.Spinner == Spinner;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

    public class StopSpinAction : IAction {
        public SpinActions.Spinners Spinner { get; private set; }

        public StopSpinAction(SpinActions.Spinners spinner) {
            Spinner = spinner;
        }

        public override bool Equals(object obj) {

            // If parameter is null or of another type return false.
            if (obj == null || GetType() != obj.GetType()) {
                return false;
            }
            var p = (StopSpinAction)obj;

            return p.Spinner == Spinner;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

    public static class SpinActions {
        #region async loading indications
        /// <summary>
        /// Names the area whose asynchronous loading indicator is started or stopped.
        /// </summary>
        public enum Spinners {
            Workspace,
            Model,
            Module
        }
        
        public static StartSpinAction StartSpin(Spinners spinner) {
            return new StartSpinAction(spinner);
        }
        
        public static StopSpinAction StopSpin(Spinners spinner) {
            return new StopSpinAction(spinner);
        }
        #endregion
    }
}
