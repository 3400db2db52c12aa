/*
 * Announces that changes were generated for the given connection ids; it has the same shape as
 * GenerateChangesMessage.
 */
using System;
using System.Collections.Generic;
using Dorrilia.Spreadsheet.Models;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class OnChangesGeneratedMessage
    {
        public OnChangesGeneratedMessage(IEnumerable<Guid> connectionIds)
        {
            ConnectionIds = connectionIds;
        }

        public IEnumerable<Guid> ConnectionIds { get; }
    }
}
