/*
 * Extension methods that get the WPF control hosted in an Excel-DNA custom task pane, whose
 * content is expected to be a CustomTaskPaneWpfHost.
 */
using Dorrilia.Plugins.Excel.GUI.Models;
using ExcelDna.Integration.CustomUI;

namespace Dorrilia.Plugins.Excel.GUI.Extenders
{
    public static class CustomTaskPaneExtensions
    {
        /// <summary>
        /// Returns false when the hosted control is not of the requested type.
        /// </summary>
        public static bool TryGetUserControl<TUserControl>(this CustomTaskPane pane, out TUserControl userControl) where TUserControl : class
        {
            userControl = pane.GetWpfControl<TUserControl>();
            return userControl != null;
        }

        /// <summary>
        /// If the pane's content is not a CustomTaskPaneWpfHost, GetContentControl returns null and
        /// reading WpfControl throws.
        /// </summary>
        public static TUserControl GetWpfControl<TUserControl>(this CustomTaskPane pane) where TUserControl : class
        {
            return pane
                .GetContentControl<CustomTaskPaneWpfHost>()
                .WpfControl as TUserControl;
        }

        public static T GetContentControl<T>(this CustomTaskPane pane) where T : class
        {
            return pane.ContentControl as T;
        }
    }
}
