/*
 * Code-behind for the single sign-on window, which hosts a WebView control. On load it resets the
 * cursor, centres itself and navigates to the view model's front door address. After each
 * completed navigation it reads the text of the page's first pre element and passes it to the view
 * model. The window closes with a true result once the view model accepts that text as a token.
 * Cancel ends the window with false.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dorrilia.WPF.UI.Classes;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Excel.GUI.Modules;
using Microsoft.Toolkit.Wpf.UI.Controls;

namespace Dorrilia.Plugins.Excel.GUI.Views
{
    /// <summary>
    ///     Interaction logic for SsoLoginView_WebView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class SsoLoginView_WebView
    {
        /// <summary>
        /// Set whenever the DataContext changes; it is null when the DataContext is not an
        /// SsoAuthViewModel, and in that case no navigation starts.
        /// </summary>
        private SsoAuthViewModel _vm;

        public SsoLoginView_WebView()
            => InitializeComponent();

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
                DragMove();
        }

        private void CancelLogin_Click(object sender, RoutedEventArgs e)
            => DialogResult = false;

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
            => _vm = DataContext as SsoAuthViewModel;

        /// <summary>
        /// Ensures that the window which hosts the login page is centered over the
        /// program, no matter which monitor was hosting Excel.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Mouse.OverrideCursor applies to the whole application, so any cursor override set
            // before the window opened is replaced by the arrow here.
            Mouse.OverrideCursor = Cursors.Arrow;
            
            if (Owner != null)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                DialogHelper.Center(this);
            }

            // Sign-in begins at the view model's front door address.
            if (_vm != null)
                WebView.Navigate(_vm.FrontDoor);
        }

        private void SSOLoginView_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed && ((FrameworkElement) e.OriginalSource).Name == "HeaderPanel")
                DragMove();
        }

        /// <summary>
        /// Runs for every finished navigation. A null control, for example when the sender was not
        /// a WebView, does nothing.
        /// </summary>
        private void NavigationCompleted(WebView webView = null)
        {
            // The continuation runs on the captured UI synchronization context, because
            // DialogResult and Close must be called on the window's thread.
            if (webView != null)
                GetTokenAsync(webView).ContinueWith(o =>
                {
                    // GetTokenAsync catches its own exceptions, so Result yields a plain true or
                    // false here.
                    if (o.Result)
                    {
                        DialogResult = true;
                        Close();
                    }
                }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
        }

        private async Task<bool> GetTokenAsync(WebView webView)
        {
            var result = false;
            if (webView != null)
            {
                try
                {
                    // The script reads the text content of the first pre element. If the page has
                    // none, the call fails and the catch below returns false.
                    string fn = @"document.getElementsByTagName(""pre"")[0].textContent";
                    string resp = await webView.InvokeScriptAsync("eval", new string[] { fn });
                    // Only a non-empty response is blanked on the page by assigning an empty
                    // string to the same expression.
                    if (resp != null && resp.Length > 0)
                    {
                        //removes token from the page -- does not scrub contents from events running in the control's internal javascript
                        await webView.InvokeScriptAsync("eval", new string[] { fn + @"="""";" });
                    }
                    // Even a null or empty response goes to the view model, which alone decides
                    // whether it holds a token.
                    if (await _vm.TryInitialiseTokenFromResponseAsync(resp))
                    {
                        result = true;
                    }
                }
                catch
                {
                    // Any failure, including a null _vm, counts as no token, so the window stays
                    // open for the next navigation.
                    result = false; //redirect is needed
                }
            }
            return result;
        }

        private void WebView_NavigationCompleted(object sender,
            Microsoft.Toolkit.Win32.UI.Controls.Interop.WinRT.WebViewControlNavigationCompletedEventArgs e)
        {
            // The event sender is cast to WebView; if the cast fails, null is passed and nothing
            // happens.
            this.NavigationCompleted(sender as WebView);
        }
    }
}
