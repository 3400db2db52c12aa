/*
 * Standalone exception outside the DorriliaAPIException tree, carrying a message and an optional
 * cause.
 */
using System;

namespace Dorrilia.Office.Api.Common.Exceptions
{
	public class IllegalStateException : Exception
	{
		public IllegalStateException(string message) : base(message)
		{
		}

		public IllegalStateException(string message, Exception cause) : base(message, cause)
		{
		}
	}
}
