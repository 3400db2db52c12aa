namespace Dorrilia.Office.BusinessLibrary.Data.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// This is the get request to return a view based on identifiers in a connection about a model
    /// <para>The purpose is to decouple the api polices from the connection</para>
    /// </summary>
    public class GetViewSpecificPagesRequest : GetViewRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetViewSpecificPagesRequest" /> class.
        /// </summary>
        public GetViewSpecificPagesRequest()
        {
            // Starts out empty rather than null so that the comparer below can order and hash the
            // page ids without a null check. A setter that assigns null would still make both of
            // those throw.
            this.RequestedPageIds = new List<long>();
        }

        /// <summary>
        /// Gets or sets the list of selected page ids.
        /// </summary>
        /// <value>The requested page ids.</value>
        public ICollection<long> RequestedPageIds { get; set; }
    }

    /// <summary>
    /// Equality comparer for a <see cref="GetViewSpecificPagesRequest"/>
    /// </summary>
    public class GetViewSpecificPagesRequestEqualityComparer : IEqualityComparer<GetViewSpecificPagesRequest>
    {
        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="x">The first object of type <see cref="GetViewSpecificPagesRequest"/> to compare.</param>
        /// <param name="y">The second object of type <see cref="GetViewSpecificPagesRequest"/> to compare.</param>
        /// <returns>
        /// true if the specified objects are equal; otherwise, false.
        /// </returns>
        public bool Equals(GetViewSpecificPagesRequest x, GetViewSpecificPagesRequest y)
        {
            // Two null requests are treated as equal, and exactly one null is treated as unequal.
            // After these checks both sides are known to be non-null.
            if (x == null && y == null)
            {
                return true;
            }

            if (x == null && y != null)
            {
                return false;
            }

            if (x != null && y == null)
            {
                return false;
            }

            // Identifiers are compared with ordinal string equality, so a difference in case or a
            // null on just one side makes the requests unequal.
            if (x.CustomerId == y.CustomerId && x.ModelId == y.ModelId && x.ModuleId == y.ModuleId && x.ViewId == y.ViewId && x.WorkspaceId == y.WorkspaceId)
            {
                // Both page lists are sorted before comparing, so order does not matter but
                // repeats do. For example, {3,1} equals {1,3}, but {1,1,3} does not equal {1,3}.
                return x.RequestedPageIds.OrderBy(q => q).SequenceEqual(y.RequestedPageIds.OrderBy(q => q));
            }

            return false;
        }

        /// <summary>
        /// Returns a hash code for the specified object.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object" /> for which a hash code is to be returned.</param>
        /// <returns>A hash code for the specified object.</returns>
        public int GetHashCode(GetViewSpecificPagesRequest obj)
        {
            // XOR is order-independent, which keeps the hash consistent with the unordered page
            // comparison in Equals. Null identifiers contribute 0. Unlike Equals, this method
            // throws when obj is null.
            int temp = (obj.CustomerId?.GetHashCode() ?? 0) ^ (obj.ModelId?.GetHashCode() ?? 0) ^ (obj.ModuleId?.GetHashCode() ?? 0) ^ (obj.ViewId?.GetHashCode() ?? 0) ^ (obj.WorkspaceId?.GetHashCode() ?? 0);
            // Each page id is XORed in, so a pair of duplicate ids cancels out. For example, {5,5}
            // hashes the same as {}. Equals still tells these apart, so the only cost is extra
            // collisions.
            obj.RequestedPageIds.ToList().ForEach(q => temp ^= q.GetHashCode());
            return temp;
        }
    }
}
