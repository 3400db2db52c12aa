/*
 * Parameterless ribbon message asking to show what's new; it carries no data.
 */
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class WhatsNewMessage : IRibbonMessage
    {
        public WhatsNewMessage()
        {
        }
    }
}
