/*
 * Value-type ribbon message asking to create a connection of the given ConnectionType, fixed at
 * construction.
 */
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public struct CreateConnectionMessage : IRibbonMessage
    {
        public CreateConnectionMessage(ConnectionType connectionType)
        {
            ConnectionType = connectionType;
        }

        public ConnectionType ConnectionType { get; }
    }
}
