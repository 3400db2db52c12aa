using System;
using System.Collections.Generic;

using Dorrilia.Integrations.Connection.Interfaces;

namespace Dorrilia.Integrations.Connection.Models.V1_0
{
    /// <summary>
    /// DO NOT change this class without creating a new version
    /// This is a version 1.0 snapshot of the <see cref="IWorkbookRemapConfiguration" />
    /// interface which we used to serialize it V1.0
    /// </summary>
    public class ConnectedWorkbook_V1_0
    {
        /// <summary>
        /// The version of the current implementation.
        /// It is 1.0.0.0 for the current type
        /// </summary>
        public Version Version { get; } = new Version(1, 0, 0, 0);

        public WorkbookSettings_V1_0 WorkbookSettings { get; set; }

        public IEnumerable<MultiSheetGrouping_V1_0> GroupedConnections { get; set; }
    }
}
