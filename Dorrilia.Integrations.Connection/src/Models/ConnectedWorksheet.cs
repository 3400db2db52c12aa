/*
 * Mutable holder that ties one worksheet proxy to its sheet metadata, its connections and writable
 * cell values of the form (cellType, value).
 */
using System;
using System.Collections.Generic;

using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Interfaces;

namespace Dorrilia.Integrations.Connection.Models
{
    class ConnectedWorksheet : IConnectedWorksheet
    {
        public long Id { get; set; }
        public IWorksheetProxy WorksheetProxy { get; set; }
        public ISheetMetadata SheetMetaData { get; set; }
        public IEnumerable<IConnection> Connections { get; set; }
        /// <summary>
        /// The values are keyed by Guid, like the LardValues map in ConnectedWorksheet_V1_0.
        /// </summary>
        public Dictionary<Guid, IWritableValues<(byte cellType, object value)>> LardValues { get; set; }
    }
}
