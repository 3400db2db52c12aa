/*
 * Exception that names the DimensionAxis holding a duplicate, both in its message and in the
 * AxisInError property.
 */
using Dorrilia.CoreLib.Exceptions;
using Dorrilia.Plugins.Data.Models;
using System;

namespace Dorrilia.Plugins.Business.Exceptions
{
    public class DuplicateAxisInViewException : Exception
    {
        /// <summary>
        /// Set only by the constructor, so handlers can read which axis failed.
        /// </summary>
        public DimensionAxis AxisInError { get; private set; }
        public DuplicateAxisInViewException(DimensionAxis axisInError) : base($"A Duplicate has been detected in { axisInError }")
        {
            AxisInError = axisInError;
        }
    }
}
