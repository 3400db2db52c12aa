/*
 * Value-type ribbon message requesting an update check, with a flag telling the handler whether to
 * clear the update delay.
 */
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public struct CheckForUpdatesMessage : IRibbonMessage
    {
        public bool ClearUpdateDelay { get; }

        public CheckForUpdatesMessage(bool clearUpdateDelay)
        {
            ClearUpdateDelay = clearUpdateDelay;
        }
    }
}
