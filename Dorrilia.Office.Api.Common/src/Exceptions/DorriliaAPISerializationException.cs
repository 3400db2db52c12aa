using System;

namespace Dorrilia.Office.Api.Common.Exceptions
{
	/*DorriliaAPIException wrapper for IO exceptions (or inherited IOExceptions) that occur during serialization*/
	public class DorriliaAPISerializationException : DorriliaAPIException
	{
		/// <summary>
		/// Message and optional cause are passed straight to the base exception.
		/// </summary>
		public DorriliaAPISerializationException(string message) : base(message)
		{
		}

		public DorriliaAPISerializationException(string message, Exception cause) : base(message, cause)
		{
		}
	}
}
