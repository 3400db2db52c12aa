/*
 * Redux-style action carrying the connection whose sheet ranges should be cleaned; two actions
 * match when they hold the same or an equal connection model.
 */
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Import.Actions
{
	public class CleanConnectionSheetsRangesAction : IAction
	{
		public ConnectionModel Connection { get; set; }

		public CleanConnectionSheetsRangesAction(ConnectionModel connection)
		{
			this.Connection = connection;
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as CleanConnectionSheetsRangesAction);
		}

		public bool Equals(CleanConnectionSheetsRangesAction other)
		{
			if (other == null)
			{
				return false;
			}

			// The reference check covers both-null and same-instance cases; otherwise
			// ConnectionModel's own Equals decides.
			return this.Connection == other.Connection
			       || (this.Connection != null && this.Connection.Equals(other.Connection));
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
