using System;

namespace Dorrilia.Office.Utilities.Exceptions
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// Gets the exception type, message and stack trace of all "inner" exceptions.
        /// </summary>
        public static string GetFullStackTrace(Exception ex)
        {
            // Each exception level is written as a header line followed by its stack trace.
            var stackTraceString = string.Format("**** {0} - {1}\n", ex.GetType(), ex.Message);

            // Concatenate any real StackTraces
            stackTraceString += (!string.IsNullOrEmpty(ex.StackTrace)) ? ex.StackTrace + "\n" : "Empty Stack Trace\n";

            // Recurse if there is an InnerException
            if (ex.InnerException != null)
                return stackTraceString + GetFullStackTrace(ex.InnerException);
            else
                return stackTraceString;
        }
    }
}
