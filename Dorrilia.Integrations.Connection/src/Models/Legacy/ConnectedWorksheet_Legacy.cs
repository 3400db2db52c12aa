using Dorrilia.Integrations.Connection.Interfaces;

// ReSharper disable PrivateFieldCanBeConvertedToLocalVariable

namespace Dorrilia.Integrations.Connection.Models.Legacy
{
    /// <summary>
    /// DO NOT change this class without creating a new version
    /// This is a legacy snapshot of the <see cref="ConnectedWorksheet" /> interface which we used to serialize it until V1.0
    /// </summary>
    internal class ConnectedWorksheet_Legacy
    {
        /// <summary>
        /// Gets or sets the DorriliaConnectionData property.
        /// </summary>
        public DorriliaConnectionData_Legacy DorriliaConnectionData { get; set; }

        /// <summary>
        /// Gets or sets the DorriliaConnectionMetaData property.
        /// </summary>
        public SheetMetadata_Legacy Metadata { get; set; }

        /// <summary>
        /// One value set per sheet, since a legacy sheet holds a single connection.
        /// </summary>
        public LardValues_Legacy LardValues { get; set; }
    }
}
