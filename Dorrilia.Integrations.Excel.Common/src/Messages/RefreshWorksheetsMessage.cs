/*
 * A struct message holding a sequence of connection Guids, set only through its constructor.
 */
using System;
using System.Collections.Generic;

namespace Dorrilia.Integrations.Excel.Common.Messages
{
    public struct RefreshWorksheetsMessage
    {
        public RefreshWorksheetsMessage(IEnumerable<Guid> connectionIds)
        {
            // Keeps the sequence reference as passed; it is neither copied nor enumerated here.
            ConnectionIds = connectionIds;
        }

        public IEnumerable<Guid> ConnectionIds { get; }
    }
}
