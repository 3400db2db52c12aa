using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using ExcelDna.Integration;

namespace Dorrilia.Addins.Excel.Utils
{
    /// <summary>
    /// Places the add-in's windows: centred on the screen, or owned by the Excel window.
    /// </summary>
    public static class DialogHelper
    {
        public static void Center(Window window) => Dorrilia.WPF.UI.Classes.DialogHelper.Center(window);

        public static void AttachWindowToParent(Window window)
        {
            new WindowInteropHelper(window).Owner = (IntPtr)(int)((dynamic)ExcelDnaUtil.Application).Hwnd;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
