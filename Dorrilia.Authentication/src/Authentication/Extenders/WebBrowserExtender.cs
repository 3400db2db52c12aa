/*
 * Lets a binding drive navigation of WPF browser controls through an attached string property
 * named BindableSource. When the bound value changes, the change callback navigates the host
 * control to the new address. Only the WebBrowser, WebView and WebView2 controls react; on any
 * other host the value is stored but has no effect.
 */
namespace Dorrilia.Authentication.Extenders
{
    using System;
    using System.Reactive.Concurrency;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Toolkit.Wpf.UI.Controls;
    using Microsoft.Web.WebView2.Wpf;
    using ReactiveUI;
    using WebBrowser = System.Windows.Controls.WebBrowser;

    public static class WebBrowserExtender
    {
        public static readonly DependencyProperty BindableSourceProperty =
            DependencyProperty.RegisterAttached(
                "BindableSource", typeof(string), typeof(WebBrowserExtender),
                new UIPropertyMetadata
                {
                    PropertyChangedCallback = BindableSourcePropertyChanged
                });

        public static string GetBindableSource(DependencyObject obj)
        {
            return (string)obj.GetValue(BindableSourceProperty);
        }

        public static void SetBindableSource(DependencyObject obj, string value)
        {
            obj.SetValue(BindableSourceProperty, value);
        }

        // This static method is called when BindableSource is changed.
        // Specify the appropriate action to move the passed
        // value from the attached property to the target property.
        public static void BindableSourcePropertyChanged(
            DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // Null or empty values are ignored, so clearing the binding leaves the current page
            // displayed.
            if (!(e.NewValue is string uri) || string.IsNullOrEmpty(uri))
            {
                return;
            }

            if (o is WebBrowser browser)
            {
                browser.Navigate(uri);
            }

            if (o is WebView webView)
            {
                // WebView navigation is posted through the main-thread scheduler rather than
                // called directly in the callback.
                RxApp.MainThreadScheduler.Schedule(() =>
                    webView.Navigate(uri));
            }

            if (o is WebView2 webView2)
            {
                // The Uri constructor throws for a relative or malformed string, so the value must
                // be an absolute address.
                webView2.Source = new Uri(uri);
            }
        }
    }
}
