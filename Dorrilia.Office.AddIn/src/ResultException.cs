/*
 * Exception type with only parameterless and message constructors.
 */
using System;

namespace Dorrilia.Office.AddIn
{
    public class ResultException : Exception
    {
        public ResultException() : base() { }
        public ResultException(string message) : base(message) { }
    }
}
