/*
 * Hosts a WebView2 browser control configured from a WebView2HostViewModel assigned as
 * DataContext. Each new view model schedules a rebuild: the old control is unhooked and disposed,
 * and a fresh one is added to the grid with the view model's zoom. The new control is then
 * initialised with the provider's environment. When initialisation completes it navigates to the
 * view model's Uri, and incoming web messages are pushed into the view model's message queue.
 * Failures and Dispose both release the control on the scheduler.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using Dorrilia.Core.WPF.UI.Interfaces;
using Dorrilia.Integrations.Common.UI.ViewModels;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System.Reactive.Concurrency;

namespace Dorrilia.Core.WPF.UI.Views
{
    [ExcludeFromCodeCoverage]
    public partial class WebView2Host : IDisposable
    {
        private readonly IWebView2ConfigurationProvider _webView2ConfigurationProvider;
        private readonly IScheduler _scheduler;
        private readonly ILoggingProxy _loggingProxy;

        private WebView2HostViewModel? _viewModel;

        private WebView2 _webView2;

        public WebView2Host(IWebView2ConfigurationProvider webView2ConfigurationProvider, IScheduler scheduler, ILoggingProxy loggingProxy)
        {
            _webView2ConfigurationProvider = webView2ConfigurationProvider;
            _scheduler = scheduler;
            _loggingProxy = loggingProxy;
            InitializeComponent();

            DataContextChanged += WebView2Host_DataContextChanged;
        }

        private void WebView2Host_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a WebView2HostViewModel triggers a rebuild; null or other DataContext values
            // leave the current control and view model unchanged.
            if (e.NewValue is WebView2HostViewModel viewModel)
            {
                _viewModel = viewModel;

                _scheduler.Schedule(async () => await InitializeAsync());
            }
        }


        private async Task InitializeAsync()
        {
            try
            {
                var environment = await _webView2ConfigurationProvider.GetCoreWebView2EnvironmentAsync();

                WebView2HostGrid.Children.Clear();
                // Handlers are detached before disposal so the old control can no longer set
                // Source or forward messages.
                if (_webView2 != null)
                {
                    _webView2.CoreWebView2InitializationCompleted -= WebView2_OnCoreWebView2InitializationCompleted;
                    _webView2.WebMessageReceived -= WebView2OnWebMessageReceived;
                    _webView2.Dispose();
                }

                _webView2 = new WebView2();
                _webView2.CoreWebView2InitializationCompleted += WebView2_OnCoreWebView2InitializationCompleted;
                _webView2.WebMessageReceived += WebView2OnWebMessageReceived;

                _webView2.ZoomFactor = _viewModel.ZoomFactor;

                WebView2HostGrid.Children.Add(_webView2);

                // Navigation waits for the InitializationCompleted handler, which sets Source once
                // this core is ready.
                await _webView2.EnsureCoreWebView2Async(environment);
            }
            catch (Exception)
            {
                // Any failure while getting the environment or building the control releases the
                // control instead of propagating.
                CloseDialog();
            }
        }

        private void WebView2OnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            _loggingProxy.Info($"WebView2 Navigation Started: {e.Uri}");
        }

        private void WebView2OnWebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            _viewModel.WebView2MessageQueue.OnNext(e.TryGetWebMessageAsString());
        }

        /// <summary>
        /// Disposal runs on the same scheduler as initialisation, and clearing the field keeps a
        /// later rebuild from disposing the same control again.
        /// </summary>
        public void CloseDialog()
        {
            _scheduler.Schedule(() =>
            {
                _webView2?.Dispose();
                _webView2 = null;
            });
        }

        private void WebView2_OnCoreWebView2InitializationCompleted(object? sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            if (sender is WebView2 webView2)
            {
                // Uses the sender rather than the field, so the control whose core finished is the
                // one that navigates.
                webView2.Source = _viewModel.Uri;
            }
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
            CloseDialog();
        }

        #endregion
    }
}
