/*
 * Declares the filter-step actions for loading dimension members: a success marker, a request, and
 * a failure that can carry a message through FailedActionBase. The request and failure actions
 * count as equal to any other instance of the same runtime type, so their contents never affect
 * equality.
 */
using Dorrilia.Addins.Excel.Dorrilia.Actions;
using Dorrilia.Addins.Excel.Connection.Wizard.Filter.States;
using Dorrilia.Addins.Excel.Connection.Wizard.States;
using Dorrilia.Redux;
using Quatavio.Service.Client.BModel;

namespace Dorrilia.Addins.Excel.Connection.Wizard.Filter
{
    public class GetAllMembersSuccessAction : Actions.IFilterAction
    { }

    public class GetMembersRequestAction : Actions.IFilterAction
    {
        public override bool Equals(object obj)
        {
            return obj != null && GetType() == obj.GetType();
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class GetMembersFailedAction : FailedActionBase, Actions.IFilterAction
    {
        public GetMembersFailedAction()
        {}

        /// <summary>
        /// The message goes to FailedActionBase, and the Equals override below ignores it.
        /// </summary>
        public GetMembersFailedAction(string message) : base(message)
        {}

        public override bool Equals(object obj)
        {
            return obj != null && GetType() == obj.GetType();
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
