using Dorrilia.Plugins.Data.Models;
using System;

namespace Dorrilia.Plugins.Business.Exceptions
{
    /// <summary>
    /// Exception thrown when there are duplicate member ID present in the
    /// list of available member IDs.
    /// </summary>
    public class DuplicateMemberIDException : Exception
    {
        /// <summary>
        /// Neither property is assigned here, so both stay null.
        /// </summary>
        public IPivotable Dimension { get; private set; }
        public string MemberIDs { get; private set; }

        public DuplicateMemberIDException(IPivotable dimension, string memberIDs) : base($"Duplicate member IDs: {memberIDs}")
        {
            Dimension = dimension;
            MemberIDs = memberIDs;
        }
    }
}
