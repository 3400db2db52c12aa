/*
 * Parameterless ribbon message requesting a connection remap; it carries no data.
 */
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class RemapConnectionMessage : IRibbonMessage
    {
        public RemapConnectionMessage()
        {
        }
    }
}
