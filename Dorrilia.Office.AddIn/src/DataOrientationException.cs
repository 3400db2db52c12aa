/*
 * Exception type derived from InvalidOperationException, with the usual constructor set, including
 * the protected serialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Dorrilia.Office.AddIn
{
    public class DataOrientationException : InvalidOperationException
    {
        public DataOrientationException()
        {
        }

        public DataOrientationException(string message) : base(message)
        {
        }

        public DataOrientationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected DataOrientationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
