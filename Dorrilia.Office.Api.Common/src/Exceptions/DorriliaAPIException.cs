/*
 * Base API error, carrying a message and optionally the exception behind it.
 */
using System;

namespace Dorrilia.Office.Api.Common.Exceptions
{
	public class DorriliaAPIException : Exception
	{
		public DorriliaAPIException(string message) : base(message)
		{
		}

		public DorriliaAPIException(string message, Exception cause) : base(message, cause)
		{
		}
	}
}
