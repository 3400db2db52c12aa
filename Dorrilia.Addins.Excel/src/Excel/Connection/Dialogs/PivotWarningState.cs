using Dorrilia.Redux;
using Dorrilia.Addins.Excel.Connection.Actions;


namespace Dorrilia.Addins.Excel.Connection.Dialogs {
    /// <summary>
    /// The state wrapper for the warning state used by the view model
    /// </summary>
    public class PivotWarningState {
        /// <summary>
        /// The creation request taken from the last CreatePivotedConnectionAction; null in the
        /// initial state.
        /// </summary>
        public CreateConnectionAction CreateConnectionAction { get; private set; }

        /// <summary>
        /// The constructor for the <see cref="PivotWarningState"/>.
        /// </summary>
        public PivotWarningState() { }

        public PivotWarningState(CreateConnectionAction createConnectionAction = null) {
			CreateConnectionAction = createConnectionAction;
        }

        public bool Equals(PivotWarningState other) {
            if(other == null) {
                return false;
            }

            // States match when they hold the same action reference, or actions that compare equal
            // by their own Equals.
            return CreateConnectionAction == other.CreateConnectionAction || (CreateConnectionAction != null && CreateConnectionAction.Equals(other.CreateConnectionAction));
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

    }
}
