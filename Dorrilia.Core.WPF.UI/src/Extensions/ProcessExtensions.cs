using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Dorrilia.Core.WPF.UI.Extensions
{
    public static class ProcessExtensions
    {
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Brings the main window of the process (Excel) to the front.
        /// </summary>
        public static void BringProcessToFront(this Process process)
        {
            SetForegroundWindow(process.MainWindowHandle);
        }
    }
}
