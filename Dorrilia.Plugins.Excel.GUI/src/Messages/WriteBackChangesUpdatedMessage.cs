/*
 * Immutable value type pairing a connection Guid with an optional list of cell value changes.
 */
using System;
using System.Collections.Generic;
using Dorrilia.Integrations.Excel.Common.Models;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public struct WriteBackChangesUpdatedMessage
    {
        public WriteBackChangesUpdatedMessage(Guid connectionId, List<CellValueChange> changesList = null)
        {
            ConnectionId = connectionId;
            // Stores the caller's list reference as given; when the argument is omitted the list
            // is null.
            ChangesList = changesList;
        }

        public Guid ConnectionId { get; }
        
        public List<CellValueChange> ChangesList { get; }
    }
}
