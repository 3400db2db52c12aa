/*
 * Value-type ribbon message asking to send cell value changes for the given connections and
 * refresh. Both sequences are stored unevaluated, and default(SendAndRefreshMessage) holds null
 * for each.
 */
using System;
using System.Collections.Generic;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Spreadsheet.Models;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public struct SendAndRefreshMessage : IRibbonMessage
    {
        public SendAndRefreshMessage(IEnumerable<Guid> connectionIds, IEnumerable<CellValueChange> changes)
        {
            ConnectionIds = connectionIds;
            Changes = changes;
        }

        public IEnumerable<Guid> ConnectionIds { get; }

        public IEnumerable<CellValueChange> Changes { get; }
    }
}
