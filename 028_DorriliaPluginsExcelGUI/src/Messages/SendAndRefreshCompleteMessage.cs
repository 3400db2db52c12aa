using System;
using System.Collections.Generic;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    /// <summary>
    /// Success defaults to true, so a failure is reported only when false is passed explicitly.
    /// </summary>
    public class SendAndRefreshCompleteMessage
    {
        public SendAndRefreshCompleteMessage(IEnumerable<Guid> connectionIds, bool success = true)
        {
            ConnectionIds = connectionIds;
            Success = success;
        }

        public IEnumerable<Guid> ConnectionIds { get; }
        public bool Success { get; }
    }
}
