using System;
using ExcelDna.Integration;

namespace Dorrilia.Plugins.Excel.GUI;

public partial class ExcelTaskPaneFactoryProxy
{
    /// <summary>
    /// The Excel window whose handle the tracker holds for <paramref name="windowGuid"/>; null (the active window) if none.
    /// </summary>
    private object GetWindow(Guid windowGuid)
    {
        if (!_windowTracker.TryGetWindowHandle(windowGuid, out var handle))
            return null;
        foreach (Microsoft.Office.Interop.Excel.Window window in ((Microsoft.Office.Interop.Excel.Application)ExcelDnaUtil.Application).Windows)
        {
            if (window.Hwnd == handle)
                return window;
        }
        return null;
    }
}
