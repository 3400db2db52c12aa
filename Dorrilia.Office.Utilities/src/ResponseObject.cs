/*
 * Carries an operation's outcome. A new instance starts out successful, SetFail and SetException
 * mark it failed with a message, and SetSuccess restores success, optionally with a returned
 * value.
 */
using System;

namespace Dorrilia.Office.Utilities
{
    public class ResponseObject<T>
    {
        public ResponseObject()
        {
            Successful = true;
        }
        public string Message { get; set; }
        public T ReturnObject { get; set; }
        public bool Successful { get; set; }
        public Exception Exception { get; set; }

        public void SetFail(string message)
        {
            Successful = false;
            Message = message;
        }

        public void SetException(string message, Exception exception)
        {
            SetFail(message);
            Exception = exception;
        }

        /// <summary>
        /// Neither SetSuccess overload clears Exception.
        /// </summary>
        public void SetSuccess(string message)
        {
            Successful = true;
            Message = message;
        }

        public void SetSuccess(string message, T returnObject)
        {
            SetSuccess(message);
            ReturnObject = returnObject;
        }
    }
}
