using System;
using System.Windows;

namespace Dorrilia.Plugins.Excel.GUI.Views
{
    /// <summary>
    ///     Singleton parent class for all Dorrilia windows.  
    /// </summary>
    public class DorriliaWindow : Window
    {
        public DorriliaWindow()
        {
            // Each new window replaces the shared instance, so only the most recently constructed
            // window is tracked.
            Instance = this;
        }

        /// <summary>
        /// If true, the main window will call <see cref="CloseIfOpen"/> when closed. Defaults to <c>true</c>.
        /// </summary>
        public bool AutoCloseWindow { get; protected internal set; } = true;

        /// <summary>
        ///     Gets the single static instance of this window.  If none has been created yet, it will be <c>null</c>.
        /// </summary>
        public static DorriliaWindow Instance { get; protected set; }

        /// <summary>
        ///     Closes this Window (with result false) if it's open.
        /// </summary>
        public static void CloseIfOpen()
        {
            // Does nothing when no window exists, it is hidden, or it opted out through
            // AutoCloseWindow.
            if (Instance != null && Instance.IsVisible && Instance.AutoCloseWindow)
                Instance.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // Setting DialogResult throws unless the window was shown with ShowDialog,
                        // and it may have closed before the queued call runs.
                        try
                        {
                            Instance.DialogResult = false;
                        }
                        catch
                        {
                            // ignored
                        }
                    }));
        }

        protected override void OnClosed(EventArgs e)
        {
            // Clears the shared reference so CloseIfOpen stops targeting a closed window; a newer
            // window keeps it.
            if (Instance == this)
                Instance = null;
            base.OnClosed(e);
        }
    }
}
