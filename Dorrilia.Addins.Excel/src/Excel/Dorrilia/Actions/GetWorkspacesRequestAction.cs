/*
 * Declares the request action for fetching workspaces, which has no payload. All instances of it
 * compare equal by type.
 */
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Dorrilia.Actions {
    public class GetWorkspacesRequestAction : IAction {
        public override bool Equals(object obj) {
            return obj != null && GetType() == obj.GetType();
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }
}
