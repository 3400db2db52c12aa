/*
 * Signals an axis without dimensions; the axis is kept only in the message text.
 */
using System;

namespace Dorrilia.Plugins.Business.Exceptions
{
    public class NoDimensionAvailableException : Exception
    {
        public NoDimensionAvailableException(DimensionAxis dimension) : base($"No Dimensions Were detested on {dimension}") { }
    }
}
