/*
 * Code-behind for a single sign-on dialog that hosts a WebView2 browser. The constructor schedules
 * InitializeAsync on the main thread scheduler, which builds a fresh WebView2 with the environment
 * from the configuration provider. Once the browser's core is ready it navigates to the view
 * model's FrontDoor address. After each completed navigation the page's first pre element is read
 * as a token response and passed to the view model, and an accepted token closes the dialog with
 * true. Initialization failures and Cancel close it with false, and closing disposes the browser
 * on the main thread.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Concurrency;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dorrilia.WPF.UI.Classes;
using Dorrilia.Core.WPF.UI.Interfaces;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Microsoft.Web.WebView2.Wpf;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Views
{
    /// <summary>
    /// Interaction logic for SsoLoginView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class SsoLoginView : Window
    {
        private readonly ILoggingProxy _logger;
        private readonly IWebView2ConfigurationProvider _webView2ConfigurationProvider;
        private readonly SsoAuthViewModel _viewModel;
        private WebView2 _webView2;

        /// <summary>
        /// Initializes a new instance of the <see cref="SsoLoginView"/> class.
        /// </summary>
        public SsoLoginView(
            SsoAuthViewModel viewModel,
            Integrations.Common.Interfaces.ILoggingFactory<SsoLoginView> loggingFactory,
            IWebView2ConfigurationProvider webView2ConfigurationProvider)
        {
            _logger = loggingFactory.Create();
            _webView2ConfigurationProvider = webView2ConfigurationProvider;
            _viewModel = viewModel;
            InitializeComponent();

            // Scheduling defers the asynchronous setup until after the constructor returns, and it
            // runs on the main thread.
            Scheduler.Schedule(RxApp.MainThreadScheduler, async () =>
            {
                await InitializeAsync();
            });
        }

        private async Task InitializeAsync()
        {
            try
            {
                var environment = await _webView2ConfigurationProvider.GetCoreWebView2EnvironmentAsync();

                // Any earlier browser control is removed from the host before a new one is
                // created.
                WebView2Host.Children.Clear();
                _webView2 = new WebView2();
                // Both handlers are attached before EnsureCoreWebView2Async so that the
                // initialization-completed event that starts navigation is not missed.
                _webView2.CoreWebView2InitializationCompleted += WebView2_OnCoreWebView2InitializationCompleted;
                _webView2.NavigationCompleted += WebView2_NavigationCompleted;
                _webView2.ZoomFactor = 0.7;
                WebView2Host.Children.Add(_webView2);

                await _webView2.EnsureCoreWebView2Async(environment);
            }
            catch (Exception e)
            {
                _logger.Error($"Method = InitializeAsync; Message = Failed - {e.Message}", e);
                // The dialog is closed before the error message is shown, and the message box has
                // no owner.
                CloseDialog(false);
                DorriliaMessageBox.Show(null, e.Message, ShowErrorIcon: false);
            }
        }

        private void CloseDialog(bool dialogResult)
        {
            // Disposal is queued on the main thread scheduler while DialogResult is set at once,
            // so the window may begin closing before the browser is released.
            Scheduler.Schedule(RxApp.MainThreadScheduler, () =>
            {
                _webView2?.Dispose();
                _webView2 = null;
            });

            DialogResult = dialogResult;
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
            CloseDialog(false);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
            if (Owner != null)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                DialogHelper.Center(this);
            }
        }

        private void SSOLoginView_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only presses whose original source is named HeaderPanel start a drag, so clicks
            // elsewhere in the window don't move it.
            if (e.ButtonState == MouseButtonState.Pressed && ((FrameworkElement)e.OriginalSource).Name == "HeaderPanel")
            {
                DragMove();
            }
        }

        private void NavigationCompleted(WebView2 webView2)
        {
            // The continuation runs on the captured UI synchronization context, and a false result
            // leaves the dialog open for the next navigation.
            GetTokenAsync(webView2).ContinueWith(o =>
            {
                if (o.Result)
                {
                    CloseDialog(true);
                    Close();
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());

            _logger.Debug("<<<WebBrowser_OnLoadCompleted - Content ends");
        }

        private async Task<bool> GetTokenAsync(WebView2 webView)
        {
            var result = false;
            if (webView != null)
            {
                try
                {
                    const string getTokenJs = "document.getElementsByTagName(\"pre\")[0].textContent";
                    // ExecuteScriptAsync returns the script result JSON-encoded; an empty string
                    // or the literal null means no token text was found, and the method returns
                    // false.
                    var tokenString = await webView.ExecuteScriptAsync(getTokenJs + ";");

                    if (!string.IsNullOrEmpty(tokenString) && tokenString != "null")
                    {
                        // Regex.Unescape turns escape sequences, such as a backslash before a
                        // quote, back into plain characters before the text is emptied in the page
                        // and handed to the view model.
                        tokenString = Regex.Unescape(tokenString);
                        await webView.ExecuteScriptAsync(getTokenJs + "=\"\"");

                        // Only a response the view model accepts yields true; any exception from
                        // the scripts or the view model yields false.
                        if (await _viewModel.TryInitialiseTokenFromResponseAsync(tokenString))
                        {
                            // Ok, we've got the token, we're finished
                            result = true;
                        }
                    }
                }
                catch
                {
                    // ignored
                    result = false;
                }
            }

            return result;
        }

        private void WebView2_NavigationCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs e)
        {
            if (!(sender is WebView2 webView2))
            {
                return;
            }

            NavigationCompleted(webView2);
        }

        private void WebView2_OnCoreWebView2InitializationCompleted(
            object sender,
            Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs e)
        {
            if (!(sender is WebView2 webView2))
            {
                return;
            }

            // new Uri throws for a relative or malformed FrontDoor value.
            webView2.Source = new Uri(_viewModel.FrontDoor);
        }
    }
}
