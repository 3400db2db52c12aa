/*
 * Plain exception with the three usual constructors; ViewManager.HandleException gives it its own
 * branch.
 */
using System;

namespace Dorrilia.Office.AddIn.Handlers
{
    public class OutOfSpaceException : Exception
    {
        public OutOfSpaceException()
        {
        }

        public OutOfSpaceException(string message) : base(message)
        {
        }

        public OutOfSpaceException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
