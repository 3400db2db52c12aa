using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Dorrilia.WPF.UI.Classes;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.Modules;

namespace Dorrilia.Plugins.Excel.GUI.Views
{
    /// <summary>
    ///     Interaction logic for SsoLoginView_InternetExplorer.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class SsoLoginView_InternetExplorer
    {
        /// <summary>
        /// Pages from these hosts are never written to the log, since they may carry login data.
        /// </summary>
        private static readonly List<string> sensitiveHosts = new List<string> { "sdp.sso-service.example", "app.sso-service.example" };
        SsoAuthViewModel _vm;
        private static Dorrilia.Plugins.Logging.LoggingProxy.Interfaces.ILoggingProxy _log = new LoggingFactory<SsoLoginView>().Create();

        public SsoLoginView_InternetExplorer()
        {
            InitializeComponent();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void CancelLogin_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _vm = DataContext as SsoAuthViewModel;
        }

        /// <summary>
        /// Ensures that the window which hosts the login page is centered over the
        /// program, no matter which monitor was hosting Excel.
        /// </summary>

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Restores the arrow cursor in case a busy cursor was left overriding it while the
            // page loads.
            Mouse.OverrideCursor = Cursors.Arrow;
            
            if (this.Owner != null)
            {
                // With an owner, WPF centers over it; otherwise DialogHelper does the centering.
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner; 
            }
            else
            {
                DialogHelper.Center(this);
            }

            // Sign-in begins at the view model's front door address (WebBrowser.Source cannot be bound).
            if (_vm != null)
                webBrowser.Navigate(_vm.FrontDoor);
        }

        private void SSOLoginView_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Drag only starts when the click lands directly on the element named HeaderPanel.
            if (e.ButtonState == MouseButtonState.Pressed && ((FrameworkElement)e.OriginalSource).Name == "HeaderPanel")
                DragMove();
        }

        /// <summary>
        /// Checks each navigation of the embedded web control and stops it once the
        /// user has cancelled or the login token has been found.
        /// </summary>

        private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            _log.Debug("WebBrowser_Navigating : " + e?.Uri.ToString());

            // Navigation runs unchecked until a SsoAuthViewModel is set as DataContext.
            if (_vm == null)
            {
                return;
            }

            // Once cancelled, every later navigation is blocked and the session cookies are
            // cleared each time.
            if (_vm.HasBeenCancelled)
            {
                // If we have definitely had a user cancel we need to clear anything associated with the local session.

                _vm.ClearCookies();

                e.Cancel = true;

                return;
            }
            bool tokenFound;

            // tokenFound is set by the view model; the navigation is only stopped when it reports
            // true.
            _vm.ProcessUri(e.Uri, out tokenFound);

            if (tokenFound)
            {
                // Stops the browser from loading the token URL before the dialog closes with
                // success.
                e.Cancel = true;
                DialogResult = true;
                Close();
            }

        }

        /// <summary>
        /// Logs the content of the page after loading if it doesn't contain any sensitive data.
        /// </summary>
        private void WebBrowser_OnLoadCompleted(object sender, NavigationEventArgs e)
        {
            try
            {
                _log.Debug("WebBrowser_OnLoadCompleted : " + e.Uri.ToString());
                _log.Debug(">>>WebBrowser_OnLoadCompleted - Content begins");
                
                // Host comparison is exact and case-sensitive against the list, so subdomains are
                // not matched.
                if (sensitiveHosts.Contains(e.Uri.Host))
                {
                    _log.Debug("[Possibly sensitive data removed due to host restriction]");
                }
                else
                {
                    var browser = sender as WebBrowser;

                    if (browser == null) return;

                    var doc = browser.Document as mshtml.HTMLDocument;

                    if (doc == null) return;

                    // First() throws if the page has no html element; the outer catch swallows it
                    // and the end marker is still logged.
                    var html = doc.getElementsByTagName("html").OfType<mshtml.IHTMLElement>().First();

                    _log.Debug(html?.innerText);
                    // Only whether cookies exist is logged, never their values.
                    _log.Debug(">>> COOKIES: " + (string.IsNullOrEmpty(doc.cookie) ? "none" : "[values not logged]"));
                }
            }
            catch { }
            
            // Written even when an early return or exception skipped the content, so begin and end
            // markers always pair.
            _log.Debug("<<<WebBrowser_OnLoadCompleted - Content ends");
        }
    }
}
