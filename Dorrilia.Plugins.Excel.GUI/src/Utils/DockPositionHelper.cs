using Dorrilia.Integrations.Common.UI.Enumerations;
using ExcelDna.Integration.CustomUI;

namespace Dorrilia.Plugins.Excel.GUI.Utils
{
    /// <summary>Maps Excel's task pane dock positions to Dorrilia.Integrations.Common.UI's DockPosition and back (same order).</summary>
    public static class DockPositionHelper
    {
        public static DockPosition GetDockPosition(this MsoCTPDockPosition position) => (DockPosition)position;

        public static MsoCTPDockPosition GetDockPosition(this DockPosition position) => (MsoCTPDockPosition)position;
    }
}
