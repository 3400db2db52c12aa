using System.Collections.Generic;

namespace Dorrilia.Plugins.Data.Models
{
    /// <summary>
    /// Version fields let the service compare against its own view definition; PageMembersSelected
    /// holds one member ID per page dimension.
    /// </summary>
    public class ViewRequest
    {
        /// <summary>
        /// All fields start null; set the ones needed before sending.
        /// </summary>
        public ViewRequest()
        { }

        /// <summary>
        /// Version number for the view definition (pages, rows and columns).
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Version number for the view row dimensions and member IDs.
        /// </summary>
        public string RowVersion { get; set; }

        /// <summary>
        /// Version number for the view column dimensions and member IDs.
        /// </summary>
        public string ColumnVersion { get; set; }

        /// <summary>
        /// Version number for the view page dimensions and member IDs.
        /// </summary>
        public string PagesVersion { get; set; }

        /// <summary>
        /// List of Dimension Member IDs for selected Member of each Page dimension.
        /// </summary>
        public IEnumerable<long> PageMembersSelected { get; set; }
    }
}
