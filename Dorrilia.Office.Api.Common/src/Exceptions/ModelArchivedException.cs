/*
 * Subtype of ModelException with no added members, so catching ModelException also catches it.
 */
using System;

namespace Dorrilia.Office.Api.Common.Exceptions
{
	public class ModelArchivedException : ModelException
	{
		public ModelArchivedException(string message) : base(message)
		{
		}

		public ModelArchivedException(string message, Exception cause) : base(message, cause)
		{
		}
	}
}
