/*
 * Ribbon message to sync the listed connections. The caller's List is kept by reference, so later
 * edits to it show through.
 */
using System;
using System.Collections.Generic;
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class SyncConnectionsMessage : IRibbonMessage
    {
        public SyncConnectionsMessage(List<Guid> connectionIds)
        {
            ConnectionIds = connectionIds;
        }

        public List<Guid> ConnectionIds { get; }
    }
}
