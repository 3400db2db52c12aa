/*
 * Value-type message holding connection ids and a UI flag; the id sequence is stored as given, not
 * copied.
 */
using System;
using System.Collections.Generic;

namespace Dorrilia.Spreadsheet.Messages
{
	public struct RefreshWorksheetsMessage
	{
		public RefreshWorksheetsMessage(IEnumerable<Guid> connectionIds, bool showUi)
		{
			ConnectionIds = connectionIds;
			ShowUi = showUi;
		}

		public IEnumerable<Guid> ConnectionIds { get; }
		public bool ShowUi { get; }
	}
}
