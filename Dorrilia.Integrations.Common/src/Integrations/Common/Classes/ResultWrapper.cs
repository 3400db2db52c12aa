using System;

namespace Dorrilia.Integrations.Common.Classes
{
    /// <summary>
    /// Outcome of an async "try" call, which cannot have an out parameter: success flag, value and
    /// the exception that caused a failure, if any.
    /// </summary>
    public class ResultWrapper<T>
    {
        public ResultWrapper(bool success, T value)
        {
            Success = success;
            Value = value;
        }

        public ResultWrapper(T value) : this(true, value)
        {
        }

        public ResultWrapper(Exception exception) : this(false, default(T))
        {
            Exception = exception;
        }

        /// <summary>
        /// A failed result with no value.
        /// </summary>
        public static ResultWrapper<T> Error => new ResultWrapper<T>(false, default(T));

        public bool Success { get; }

        public T Value { get; }

        public Exception Exception { get; }

        public bool TryGetValue(out T value)
        {
            value = Value;
            return Success;
        }
    }
}
