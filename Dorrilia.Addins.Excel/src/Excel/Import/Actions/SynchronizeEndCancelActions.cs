/*
 * Payload-free actions marking the end or cancellation of a synchronization. Two instances compare
 * equal only when they are of exactly the same type, so a subclass instance does not match.
 */
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Import.Actions
{
	public class SynchronizeEndAction : IAction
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

	public class SynchronizeCancelAction : IAction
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
}
