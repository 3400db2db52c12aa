using System;

namespace Dorrilia.Plugins.Business.Exceptions
{
    /// <summary>
    /// Exception thrown when the number of cells in a page exceeds the configuration limit.
    /// </summary>
    public class CellLimitExceededException : Exception
    {
        /// <inheritdoc cref="CellLimitExceededException"/>
        public CellLimitExceededException() : base("Cell Limit Exceeded")
        {
        }
    }
}
