using System.Collections.Generic;

// ReSharper disable PrivateFieldCanBeConvertedToLocalVariable

namespace Dorrilia.Integrations.Connection.Models.V1_0
{
    /// <summary>
    /// DO NOT change this class without creating a new version
    /// This is a version 1.0 snapshot of the <see cref="ConnectedWorksheet" /> interface which we used to serialize it V1.0
    /// </summary>
    internal class ConnectedWorksheet_V1_0
    {
        /// <summary>
        /// Gets or sets the DorriliaConnectionData property.
        /// </summary>
        public IEnumerable<DorriliaConnectionData_V1_0> DorriliaConnectionData { get; set; }

        /// <summary>
        /// Gets or sets the DorriliaConnectionMetaData property.
        /// </summary>
        public SheetMetadata_V1_0 Metadata { get; set; }

        /// <summary>
        /// Keyed by Guid; unlike the legacy sheet, one V1.0 sheet holds several connections and one
        /// value set per key.
        /// </summary>
        public Dictionary<System.Guid, LardValues_V1_0> LardValues { get; set; }
    }
}
