/*
 * Value-type ribbon message for pivot and filter that comes in two forms. The flag-only form
 * carries SyncConnectionWithQUATAVIO and leaves Connection, Sheet and Changes null. The payload
 * form carries a connection, its sheet and the list of changes, and sets the flag to false.
 */
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public struct PivotAndFilterMessage : IRibbonMessage
    {
        public bool SyncConnectionWithQUATAVIO { get; }

        public PivotAndFilterMessage(bool syncConnectionWithQUATAVIO )
        {
            SyncConnectionWithQUATAVIO = syncConnectionWithQUATAVIO;
            // Sets the payload properties to null so this form carries only the flag.
            Connection = null; Sheet = null; Changes = null;
        }

        /// <summary>A grouped connection pivoted in the dialog: its group applies the changes.</summary>
        public PivotAndFilterMessage(Dorrilia.Integrations.Connection.DorriliaConnection connection, Dorrilia.Spreadsheet.Sheet.ISheet sheet,
            System.Collections.Generic.List<Dorrilia.Integrations.Connection.ConnectionChange> changes)
        {
            // The flag is forced to false here, so the payload form does not also request a sync.
            SyncConnectionWithQUATAVIO = false; Connection = connection; Sheet = sheet; Changes = changes;
        }

        public Dorrilia.Integrations.Connection.DorriliaConnection Connection { get; }
        public Dorrilia.Spreadsheet.Sheet.ISheet Sheet { get; }
        public System.Collections.Generic.List<Dorrilia.Integrations.Connection.ConnectionChange> Changes { get; }
    }
}
