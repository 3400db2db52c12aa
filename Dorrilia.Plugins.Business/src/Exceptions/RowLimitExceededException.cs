using System;

namespace Dorrilia.Plugins.Business.Exceptions
{
    /// <summary>
    /// Exception thrown when the number of rows in a page exceeds the configuration limit.
    /// </summary>
    public class RowLimitExceededException : Exception
    {
        /// <inheritdoc cref="RowLimitExceededException"/>
        public RowLimitExceededException() : base("Row Limit Exceeded")
        {
        }
    }
}
