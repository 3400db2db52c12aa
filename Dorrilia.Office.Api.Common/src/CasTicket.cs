/*
 * Holds a ticket's token and status strings; StatusEnum converts Status to and from TicketStatus.
 */
using System;

namespace Dorrilia.Office.Api.Common
{
	public class CasTicket
	{
		public string RefreshToken { get; set; }
		public string TokenType { get; set; }
		public string TokenValue { get; set; }
		public string StatusMessage { get; set; }
		public string Status { get; set; }

		public TicketStatus StatusEnum
		{
			// The parse ignores case, so "success" gives SUCCESS; a null or unknown Status throws.
			get => (TicketStatus) Enum.Parse(typeof(TicketStatus), Status, true);
			set => Status = value.ToString();
		}
	}

	public enum TicketStatus
	{
		FAILURE,
		SUCCESS,
		Expired
	}
}
