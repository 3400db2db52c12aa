/*
 * Field-less ribbon message; like its siblings it carries no data.
 */
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public struct TryLogoutMessage : IRibbonMessage
    {
    }
}
