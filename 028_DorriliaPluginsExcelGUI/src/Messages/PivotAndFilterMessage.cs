using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    /// <summary>
    /// A default instance has the flag false, which means no sync is requested.
    /// </summary>
    public struct PivotAndFilterMessage : IRibbonMessage
    {
        public bool SyncConnectionWithQUATAVIO { get; }

        public PivotAndFilterMessage(bool syncConnectionWithQUATAVIO )
        {
            SyncConnectionWithQUATAVIO = syncConnectionWithQUATAVIO;
        }
    }
}
