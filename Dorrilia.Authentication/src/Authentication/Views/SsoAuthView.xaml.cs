/*
 * Runs a single sign-on dialog that hosts a legacy WebBrowser, a toolkit WebView or a WebView2
 * control and watches its navigations for an authentication token. All three controls feed one
 * shared path. Each navigation start goes to NavigationStarting, which either blocks the
 * navigation after cancellation or asks the view model to inspect the URI and closes the dialog
 * when a token turns up. Each completed load goes to NavigationCompleted, which logs the URI with
 * its query values masked, logs the page text for the legacy browser only, and reads a token from
 * the page for the toolkit WebView. Without a view model in DataContext, no navigation is
 * intercepted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Dorrilia.Authentication.ViewModels;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.PPTX.Modules;
using Dorrilia.WPF.UI.Classes;
using Dorrilia.WPF.UI.Views;
using Microsoft.Toolkit.Wpf.UI.Controls;
using Microsoft.Web.WebView2.Core;

namespace Dorrilia.Authentication.Views
{
    [ExcludeFromCodeCoverage]
    public partial class SsoAuthView : DorriliaWindow, IAuthenticationView
    {
        /// <summary>
        /// Matched by exact string equality against Uri.Host, so a subdomain of these hosts still
        /// gets its content logged.
        /// </summary>
        private static readonly List<string> sensitiveHosts = new List<string> { "sdp.dorrilia.example", "app.dorrilia.example" };
        /// <summary>
        /// Null whenever DataContext is not an SsoAuthViewModel.
        /// </summary>
        SsoAuthViewModel _vm;
        private static ILoggingProxy _log = new LoggingFactory<SsoAuthView>().Create();

        public SsoAuthView()
        {
            InitializeComponent();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
                DragMove();
        }

        private void CancelLogin_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it and returns false
            // to the caller.
            DialogResult = false;
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _vm = DataContext as SsoAuthViewModel;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Replaces any application-wide override cursor with the arrow while the dialog is
            // shown.
            Mouse.OverrideCursor = Cursors.Arrow;
            if (Owner != null)
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            else
                DialogHelper.Center(this);
        }

        private void SSOLoginView_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging starts only when the press began on the element named HeaderPanel.
            if (e.ButtonState == MouseButtonState.Pressed && ((FrameworkElement)e.OriginalSource).Name == "HeaderPanel")
                DragMove();
        }
        
        private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            NavigationStarting(e.Uri, b => { e.Cancel = b; });
        }

        /// <summary>
        /// setCancel hides the differences between the three controls' event args, each of which
        /// has its own Cancel property.
        /// </summary>
        private void NavigationStarting(Uri uri, Action<bool> setCancel)
        {
            _log.Debug($"WebBrowser_Navigating : {RemoveFormValuesFromUri(uri)}");

            if (_vm is null) return;
            // Once the user has cancelled, every further navigation is blocked and cookies are
            // cleared, so the page cannot continue the sign-in.
            if (_vm.HasBeenCancelled)
            {
                _vm.ClearCookies();
                setCancel.Invoke(true);
                return;
            }

            // When the URI carries a token, the navigation is cancelled so that page never loads,
            // and the dialog closes with success.
            _vm.ProcessUri(uri, out var tokenDetected);
            if (tokenDetected)
            {
                setCancel.Invoke(true);
                DialogResult = true;
                Close();
            }
        }

        private void WebBrowser_OnLoadCompleted(object sender, NavigationEventArgs e)
        {
            NavigationCompleted(e.Uri, sender as System.Windows.Controls.WebBrowser);
        }

        private void NavigationCompleted(Uri uri, System.Windows.Controls.WebBrowser browser = null, WebView webView = null)
        {
            try
            {
                _log.Debug($"{RemoveFormValuesFromUri(uri)}");
                _log.Debug(">>>WebBrowser_OnLoadCompleted - Content begins");

                // Page content from the listed hosts is never logged, whichever control loaded it.
                if (sensitiveHosts.Contains(uri.Host))
                {
                    _log.Debug("[Possibly sensitive data removed due to host restriction]");
                }
                else if (browser != null)
                {
                    var document = browser.Document as mshtml.HTMLDocument;
                    if (document is null) return;

                    // First throws if the page has no html element; the empty catch below swallows
                    // that, so only logging is skipped.
                    var content = document.getElementsByTagName("html").OfType<mshtml.IHTMLElement>().First()?.innerText;

                    // Content is logged only if it contains none of the current token's value, id
                    // or refresh id.
                    if (content != null && _vm?.AuthenticationToken != null
                        && (content.Contains(_vm.AuthenticationToken?.TokenValue) || (content.Contains(_vm.AuthenticationToken?.TokenId) || content.Contains(_vm.AuthenticationToken?.RefreshTokenId))))
                    {
                        _log.Debug("[Possibly sensitive data removed]");
                    }
                    else
                    {
                        _log.Debug(content);
                    }
                }
            }
            catch
            {
            }

            // Runs even when logging failed. The continuation is marshalled to the UI context
            // because DialogResult and Close must be called on the window's thread.
            GetTokenAsync(webView).ContinueWith(o =>
            {
                if (o.Result)
                {
                    DialogResult = true;
                    Close();
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());

            _log.Debug("<<<WebBrowser_OnLoadCompleted - Content ends");
        }

        /// <summary>
        /// Returns false straight away for a null webView, which is the case for the legacy browser
        /// and for WebView2.
        /// </summary>
        private async Task<bool> GetTokenAsync(WebView webView)
        {
            var result = false;

            if (webView != null)
            {
                try
                {
                    const string getTokenJs = @"document.getElementsByTagName(""pre"")[0].textContent";
                    var tokenString = await webView.InvokeScriptAsync("eval", getTokenJs);

                    if (!string.IsNullOrEmpty(tokenString))
                    {
                        // Blanks the pre element after reading it, so the token text no longer
                        // sits in the page.
                        await webView.InvokeScriptAsync("eval", $"{getTokenJs}=\"\";");
                    }

                    // An empty or null string is still passed on; the view model alone decides
                    // whether a token was found.
                    if (await _vm.TryInitialiseTokenFromResponseAsync(tokenString))
                    {
                        result = true;
                    }
                }
                catch
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps the scheme, host and path via GetLeftPart and drops the fragment. Each key parsed
        /// from the URI string is then appended with its value replaced by a placeholder. A null
        /// URI gives an empty string.
        /// </summary>
        private string RemoveFormValuesFromUri(Uri uri)
        {
            if (uri == null) return string.Empty;

            var values = HttpUtility.ParseQueryString(uri.ToString());
            var safeUri = uri.GetLeftPart(UriPartial.Path);
            var valuesForQueryString = string.Join("&", values.AllKeys.Select(a => a + "=[Removed]"));

            return $"{safeUri}{(string.IsNullOrEmpty(valuesForQueryString) ? "" : "?")}{valuesForQueryString}";
        }

        private void WebView2_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            // WebView2 supplies the URI as a string, so it is wrapped in a Uri before entering the
            // shared path.
            NavigationStarting(new Uri(e.Uri), b => { e.Cancel = b; });
        }

        private void WebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (sender is Microsoft.Web.WebView2.Wpf.WebView2 browser)
            {
                // Passes neither control, so for WebView2 only the URI is logged and GetTokenAsync
                // returns false; a token is detected only in NavigationStarting.
                NavigationCompleted(browser.Source);
            }
        }

        private void WebView_NavigationStarting(object sender, Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT.WebViewControlNavigationStartingEventArgs e)
        {
            NavigationStarting(e.Uri, b => { e.Cancel = b; });
        }

        private void WebView_NavigationCompleted(object sender, Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT.WebViewControlNavigationCompletedEventArgs e)
        {
            // The only caller that passes a WebView, which enables reading the token from the pre
            // element.
            NavigationCompleted(e.Uri, null, sender as WebView);
        }
    }
}
