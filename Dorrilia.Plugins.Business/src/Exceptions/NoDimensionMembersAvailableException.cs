using System;
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Plugins.Business.Exceptions
{
    /// <summary>
    /// Exception thrown when trying to retrieve the array of available dimension members
    /// but there are none.
    /// </summary>
    public class NoDimensionMembersAvailableException : Exception
    {
        /// <summary>
        /// Never assigned here, so it stays null.
        /// </summary>
        public IPivotable Dimension { get; private set; }
    }
}
