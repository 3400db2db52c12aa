using System.Collections.ObjectModel;
using System.Linq;
using Dorrilia.Office.BusinessLibrary.Data.Models;

namespace Dorrilia.Office.BusinessLibrary.Helpers
{
    /// <summary>The connections of the open presentation (its document cache, set by the add-in when the presentation loads).</summary>
    public class PowerPointConnectionHelper
    {
        public static PowerPointConnectionHelper Instance { get; } = new PowerPointConnectionHelper();

        public DocumentCache DocumentCache { get; set; }

        public Collection<DocumentConnection> Connections => DocumentCache?.Connections;

        /// <summary>True when some connection's view could not be reached (the last check set IsAccessible false).</summary>
        public bool NeedsRemapping => Connections?.Any(connection => !connection.IsAccessible) ?? false;
    }
}
