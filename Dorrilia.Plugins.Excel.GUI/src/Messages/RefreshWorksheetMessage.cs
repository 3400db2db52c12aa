/*
 * Parameterless ribbon message requesting a worksheet refresh; it carries no data.
 */
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class RefreshWorksheetMessage : IRibbonMessage
    {
        public RefreshWorksheetMessage()
        {
        }
    }
}
