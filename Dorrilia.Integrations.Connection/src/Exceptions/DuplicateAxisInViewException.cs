namespace Dorrilia.Integrations.Connection.Exceptions
{
    using System;

    /// <summary>
    /// Exception thrown when a Duplicate Axis is detected
    /// </summary>
    public class DuplicateAxisInViewException : Exception
    {
        /// <summary>
        /// Gets the Axis that has the duplicate
        /// </summary>
        public DimensionAxis AxisInError { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateAxisInViewException"/> class.
        /// </summary>
        /// <param name="axisInError">The Dimension Axis in error</param>
        public DuplicateAxisInViewException(DimensionAxis axisInError)
            : base(string.Format("A Duplicate has been detected in {0}", axisInError))
        {
            // The axis in error is kept so the caller can tell which axis of the view was
            // duplicated.
            AxisInError = axisInError;
        }
    }
}
