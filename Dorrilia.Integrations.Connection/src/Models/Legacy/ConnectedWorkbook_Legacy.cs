using System.Collections.Generic;

using Dorrilia.Integrations.Connection.Interfaces;

namespace Dorrilia.Integrations.Connection.Models.Legacy
{
    /// <summary>
    /// DO NOT change this class without creating a new version
    /// This is a legacy snapshot of the <see cref="IWorkbookRemapConfiguration" />
    /// interface which we used to serialize it until V1.0
    /// </summary>
    public class ConnectedWorkbook_Legacy
    {
        /// <summary>
        /// Holds only settings and groups; connection data is stored per sheet in
        /// ConnectedWorksheet_Legacy.
        /// </summary>
        public WorkbookSettings_Legacy WorkbookSettings { get; set; }

        public IEnumerable<MultiSheetGrouping_Legacy> GroupedConnections { get; set; }
    }
}
