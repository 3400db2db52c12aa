namespace Dorrilia.Integrations.Connection.Exceptions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dorrilia.CoreLib.Linq;
    using Dorrilia.Plugins.Data.Models;

    /// <summary>
    /// Thrown when there are no dimension members selected
    /// </summary>
    public class NoDimensionMemberSelectedException : Exception
    {
        /// <summary>
        /// Gets the Dimension with no selection
        /// </summary>
        public IPivotable[] Dimension { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoDimensionMemberSelectedException"/> class.
        /// </summary>
        /// <param name="keys">Dimension with no selection</param>
        public NoDimensionMemberSelectedException(IEnumerable<IPivotable> keys)
            : base("No items selected for : '" + (keys.Select(x => x.ID).ToStringValue(", ") ?? "null") + "'.")
        {
            // The keys are copied to an array after the message is built; both steps enumerate
            // keys, so a lazy sequence is walked twice.
            Dimension = keys.ToArray();
        }

        public NoDimensionMemberSelectedException(IPivotable key) : this(new[] { key }) { }
    }
}
