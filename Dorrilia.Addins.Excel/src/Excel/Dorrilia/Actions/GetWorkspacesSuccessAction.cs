/*
 * Carries a list of workspaces as an action object, with equality defined by the list it holds.
 */
using System.Collections.Generic;
using Dorrilia.Redux;
using Quatavio.Service.Client.BModel;

namespace Dorrilia.Addins.Excel.Dorrilia.Actions
{
    public class GetWorkspacesSuccessAction : IAction
    {
        public List<Workspace> Workspaces { get; }

        public GetWorkspacesSuccessAction(List<Workspace> workspaces)
        {
            Workspaces = workspaces;
        }

        public override bool Equals(object obj)
        {
            // A null or non-action obj becomes null through as, so the typed overload returns
            // false.
            return Equals(obj as GetWorkspacesSuccessAction);
        }

        public bool Equals(GetWorkspacesSuccessAction other)
        {
            if (other == null)
            {
                return false;
            }
            // Both null counts as equal, and List<T>.Equals compares references, so two actions
            // match only when they share one list instance, not equal contents.
            return Workspaces == other.Workspaces || Workspaces != null && Workspaces.Equals(other.Workspaces);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
