using System;
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Plugins.Business.Exceptions
{
    /// <summary>
    /// Exception that is thrown if a named range is not found
    /// </summary>
    public class NamedRangeNotFoundException : Exception
    {
        /// <summary>
        /// Kept separately so callers need not parse the message.
        /// </summary>
        public string RangeName { get; private set; }

        /// <inheritdoc cref="NamedRangeNotFoundException(string)"/>
        /// <param name="name">The range name</param>
        public NamedRangeNotFoundException(string name) : base($"A named range with the name '{name}' could not be found in the current Excel workspace.")
        {
            RangeName = name;
        }
    }
}
