#region Using Directives

using System;
using System.Drawing;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces
{
    /// <summary>
    /// Display data shared by connections and sheets.
    /// </summary>
    public interface IConnectionMetadata
    {
        /// <summary>
        /// This is the version number of the meta data not the version number of the workbook.
        /// </summary>
        Version MetadataVersion { get; }

        /// <summary>
        /// The color and name are read-only here; ISheetMetadata adds the settable sheet fields.
        /// </summary>
        Color Color { get; }

        string Name { get; }
    }
}
