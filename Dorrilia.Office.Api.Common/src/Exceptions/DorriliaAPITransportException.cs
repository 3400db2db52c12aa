/*
 * Subtype of DorriliaAPIException that adds nothing; both constructors pass message and optional
 * cause up.
 */
using System;

namespace Dorrilia.Office.Api.Common.Exceptions
{
	public class DorriliaAPITransportException : DorriliaAPIException
	{
		public DorriliaAPITransportException(string message) : base(message)
		{
		}

		public DorriliaAPITransportException(string message, Exception cause) : base(message, cause)
		{
		}
	}
}
