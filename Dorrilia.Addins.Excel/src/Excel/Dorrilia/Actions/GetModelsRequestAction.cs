/*
 * Declares the request action and the failure action for fetching models. Equality is by exact
 * runtime type only, so a subclass instance never equals its base, and a failure's message does
 * not affect the comparison.
 */
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Dorrilia.Actions {
    public class GetModelsRequestAction : IAction {
        public override bool Equals(object obj) {
            return obj != null && GetType() == obj.GetType();
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

    public class GetModelsFailedAction : FailedActionBase {
        public GetModelsFailedAction() { }

        public GetModelsFailedAction(string message) : base(message) {
        }

        public override bool Equals(object obj) {
            return obj != null && GetType() == obj.GetType();
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }
}
