/*
 * Declares the request action and the failure action for fetching a model's modules. Equality is
 * by exact runtime type, so any two failures compare equal whatever their messages.
 */
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Dorrilia.Actions {
    public class GetModulesRequestAction : IAction {
        public override bool Equals(object obj) {
            return obj != null && GetType() == obj.GetType();
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

    public class GetModulesFailedAction : FailedActionBase, IAction {
        public GetModulesFailedAction() { }

        public GetModulesFailedAction(string message) : base(message) {
        }

        public override bool Equals(object obj) {
            return obj != null && GetType() == obj.GetType();
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }
}
