/*
 * Value-type notice that a sheet changed, carrying optional sheet, connection and group-connection
 * ids. Any of them may be null, and default(OnSheetChangedMessage) has all three null.
 */
using System;

namespace Dorrilia.Plugins.Excel.GUI.Messages.BaseClasses
{
    public struct OnSheetChangedMessage
    {
        public OnSheetChangedMessage(long? sheetId, Guid? connectionId, Guid? groupConnectionId)
        {
            SheetId = sheetId;
            ConnectionId = connectionId;
            GroupConnectionId = groupConnectionId;
        }

        public long? SheetId { get; }
        public Guid? ConnectionId { get; }
        public Guid? GroupConnectionId { get; }
    }
}
