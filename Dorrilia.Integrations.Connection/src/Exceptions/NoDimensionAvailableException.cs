namespace Dorrilia.Integrations.Connection.Exceptions
{
    using System;

    /// <summary>
    /// Thrown when there are no dimensions available
    /// </summary>
    public class NoDimensionAvailableException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NoDimensionAvailableException"/> class.
        /// </summary>
        /// <param name="dimension">The Dimension Axis that has no dimensions</param>
        public NoDimensionAvailableException(DimensionAxis dimension)
            : base(string.Format("No Dimensions Were detested on {0}", dimension))
        {
        }
    }
}
