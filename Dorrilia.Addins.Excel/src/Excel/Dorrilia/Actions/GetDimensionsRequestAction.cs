/*
 * Declares the request action and the failure action for fetching dimensions, and both implement
 * the select-action interface. Each one equals any other instance of its exact runtime type, so
 * the failure's message plays no part in equality.
 */
using Dorrilia.Addins.Excel.Connection.Wizard.Select.Actions;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Dorrilia.Actions {
    public class GetDimensionsRequestAction : ISelectAction {
        public override bool Equals(object obj) {
            return obj != null && GetType() == obj.GetType();
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

    public class GetDimensionsFailedAction : FailedActionBase, ISelectAction {
        public GetDimensionsFailedAction() { }

        public GetDimensionsFailedAction(string message) : base(message) {
        }

        public override bool Equals(object obj) {
            return obj != null && GetType() == obj.GetType();
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }
}
