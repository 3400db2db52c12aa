/*
 * Parameterless ribbon message that requests cloning a connection; it carries no data.
 */
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class CloneConnectionMessage : IRibbonMessage
    {
        public CloneConnectionMessage()
        {
        }
    }
}
