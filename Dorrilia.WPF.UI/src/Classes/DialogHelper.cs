using System.Windows;

namespace Dorrilia.WPF.UI.Classes
{
    public static class DialogHelper
    {
        /// <summary>
        /// Centres a window that has no owner on the primary screen's work area.
        /// </summary>
        public static void Center(Window window)
        {
            Rect area = SystemParameters.WorkArea;
            window.Left = area.Left + (area.Width - window.ActualWidth) / 2;
            window.Top = area.Top + (area.Height - window.ActualHeight) / 2;
        }
    }
}
