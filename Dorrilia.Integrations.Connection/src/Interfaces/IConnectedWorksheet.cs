/*
 * Contract for one connected sheet: its id and worksheet proxy, its metadata, its connections, and
 * LardValues stores keyed by Guid whose items pair a cell-type byte with a value.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Interfaces;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces
{
    public interface IConnectedWorksheet
    {
        long Id { get; set; }

        IWorksheetProxy WorksheetProxy { get; set; }

        ISheetMetadata SheetMetaData { get; set; }

        IEnumerable<IConnection> Connections { get; set; }

        Dictionary<Guid, IWritableValues<(byte cellType, object value)>> LardValues { get; set; }
    }
}
