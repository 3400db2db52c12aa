/*
 * Redux action signalling that fetching workspaces failed, with an optional message handed to the
 * base class.
 */
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Dorrilia.Actions
{
    public class GetWorkspacesFailedAction : FailedActionBase, IAction
    {
        public GetWorkspacesFailedAction() { }
        public GetWorkspacesFailedAction(string message) : base(message) { }

        public override bool Equals(object obj)
        {
            // Any two instances of this exact type compare equal, and their messages are never
            // compared.
            if (obj == null || GetType() != obj.GetType())
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
