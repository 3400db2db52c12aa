/*
 * Reports a finished send and refresh for some connections; success defaults to true.
 */
using System;
using System.Collections.Generic;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class SendAndRefreshCompleteMessage
    {
        public SendAndRefreshCompleteMessage(IEnumerable<Guid> connectionIds, bool success = true)
        {
            ConnectionIds = connectionIds;
            Success = success;
        }

        public IEnumerable<Guid> ConnectionIds { get; }
        /// <summary>
        /// Returns the first id, or Guid.Empty when the sequence is null or empty. Each read
        /// enumerates the sequence again.
        /// </summary>
        public Guid ConnectionId => System.Linq.Enumerable.FirstOrDefault(ConnectionIds ?? new Guid[0]);
        public bool Success { get; }
    }
}
