// Stand-in for Microsoft.Toolkit.Wpf.UI.Controls.WebView (the Edge WebView control of the Windows Community Toolkit):
// only the members the code and XAML name; it shows nothing and runs no script.
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT;

namespace Microsoft.Toolkit.Wpf.UI.Controls
{
    public class WebView : Control
    {
        public event EventHandler<WebViewControlNavigationStartingEventArgs> NavigationStarting;

        public event EventHandler<WebViewControlNavigationCompletedEventArgs> NavigationCompleted;

        public void Navigate(Uri source)
        {
        }

        public void Navigate(string source)
        {
        }

        public Task<string> InvokeScriptAsync(string scriptName, params string[] arguments) =>
            throw new NotSupportedException("The toolkit WebView is not available.");
    }
}

namespace Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT
{
    public class WebViewControlNavigationStartingEventArgs : EventArgs
    {
        public Uri Uri { get; set; }

        public bool Cancel { get; set; }
    }

    public class WebViewControlNavigationCompletedEventArgs : EventArgs
    {
        public Uri Uri { get; set; }
    }
}
