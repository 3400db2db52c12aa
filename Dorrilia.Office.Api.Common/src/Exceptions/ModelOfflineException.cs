/*
 * Another ModelException subtype with no added members, told apart from its siblings only by type.
 */
using System;

namespace Dorrilia.Office.Api.Common.Exceptions
{
	public class ModelOfflineException : ModelException
	{
		public ModelOfflineException(string message) : base(message)
		{
		}

		public ModelOfflineException(string message, Exception cause) : base(message, cause)
		{
		}
	}
}
