/*
 * Contract for the connection state of a workbook: a read-only name and version, plus settable
 * settings, connected sheets and multi-sheet groupings.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Dorrilia.Integrations.Common.Settings.Interfaces;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces
{
    public interface IConnectedWorkbook
    {
        string Name { get; }

        Version Version { get; }

        IWorkbookSettings WorkbookSettings { get; set; }

        IEnumerable<IConnectedWorksheet> ConnectedSheets { get; set; }

        IEnumerable<IMultiSheetGrouping> GroupedConnections { get; set; }
    }
}
