/*
 * Read-only value type holding one Guid, set by the constructor; a default instance holds
 * Guid.Empty.
 */
using System;


namespace Dorrilia.Integrations.Excel.Common.Messages
{
    public struct RefreshActiveWorksheetMessage
    {
        public RefreshActiveWorksheetMessage(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
    }
}
