using System;

namespace Dorrilia.Plugins.Business.Exceptions
{
    /// <summary>
    /// Exception that indicates that the wrong number of dimensions were passed.
    /// </summary>
    public class DimensionCountMismatchException : Exception
    {
        /// <inheritdoc cref="DimensionCountMismatchException"/>
        public DimensionCountMismatchException(int expected, int actual) :
            base($"Insufficient {nameof(Dorrilia.Plugins.Data.Models.Dimension)}s found: expected {expected} but found {actual}")
        {
        }
    }
}
