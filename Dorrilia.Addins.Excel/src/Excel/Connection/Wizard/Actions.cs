/*
 * Wizard actions carry no data, so the type alone says which step to take; only FinishAction
 * treats any two instances of its type as equal.
 */
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Connection.Wizard
{
	public class NextStepAction : IAction
	{
	}

	public class PreviousStepAction : IAction
	{
	}

	public class CancelAction : IAction
	{
	}

	public class FinishAction : IAction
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

	public class HideWarningAction : IAction
	{
	}
}
