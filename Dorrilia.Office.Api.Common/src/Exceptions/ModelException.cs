/*
 * Base of the model exceptions, deriving directly from Exception with an optional cause.
 */
using System;

namespace Dorrilia.Office.Api.Common.Exceptions
{
	public class ModelException : Exception
	{
		public ModelException(string message) : base(message)
		{
		}

		public ModelException(string message, Exception cause) : base(message, cause)
		{
		}
	}
}
