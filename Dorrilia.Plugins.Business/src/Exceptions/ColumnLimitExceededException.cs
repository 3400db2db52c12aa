using System;

namespace Dorrilia.Plugins.Business.Exceptions
{
    /// <summary>
    /// Exception thrown when the number of columns in a page exceeds the configuration limit.
    /// </summary>
    public class ColumnLimitExceededException : Exception
    {
        /// <inheritdoc cref="ColumnLimitExceededException"/>
        public ColumnLimitExceededException() : base("Column Limit Exceeded")
        {
        }
    }
}
