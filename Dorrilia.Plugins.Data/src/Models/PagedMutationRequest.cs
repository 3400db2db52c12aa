using System.Collections.Generic;

#nullable enable

namespace Dorrilia.Plugins.Data.Models
{
    /// <summary>
    /// DTO organizing a list of cells to write to in paged mode
    /// </summary>
    public class PagedMutationRequest
    {
        /// <summary>
        /// Ordered list containing dimension IDs
        /// </summary>
        public IEnumerable<long> Dimensions { get; set; }

        /// <summary>
        /// List containing auxiliary class to organize cell data
        /// </summary>
        public IEnumerable<PagedMutationCell> MutationCells { get; set; }
    }

    /// <summary>
    /// DimensionMembers is read by position, so the member at each index belongs to the dimension
    /// at the same index of the request's Dimensions. Both sequences share one order. OldValue and
    /// NewValue are untyped objects.
    /// </summary>
    public class PagedMutationCell
    {
        /// <summary>
        /// Ordered list containing member IDs, Index 0 = 1st dimension ID, Index 1 = 2nd dimension ID,...
        /// </summary>
        public IEnumerable<long> DimensionMembers { get; set; }

        /// <summary>
        /// Existing cell value used to identify which record from dimensions to edit record
        /// </summary>
        public object OldValue { get; set; }

        /// <summary>
        /// New cell value used to identify what value to assign to the record
        /// </summary>
        public object NewValue { get; set; }
    }
}
