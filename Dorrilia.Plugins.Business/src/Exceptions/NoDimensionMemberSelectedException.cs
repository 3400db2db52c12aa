/*
 * Exception that lists the given IPivotable keys by ID in its message and keeps them as an array
 * in Dimension.
 */
using Dorrilia.CoreLib.Linq;
using Dorrilia.Plugins.Data.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.Plugins.Business.Exceptions
{
    public class NoDimensionMemberSelectedException : Exception
    {
        public IPivotable[] Dimension { get; private set; }

        /// <summary>
        /// The IDs are joined with ", " by ToStringValue; if that returns null, the message shows
        /// the literal null instead.
        /// </summary>
        public NoDimensionMemberSelectedException(IEnumerable<IPivotable> keys) : base($"No items selected for : '{ keys.Select(x => x.ID).ToStringValue(", ") ?? "null" }'.")
        {
            Dimension = keys.ToArray();
        }
    }
}
