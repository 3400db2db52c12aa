/*
 * Attached properties for use from XAML. BindableSource navigates a WebBrowser or WebView whenever
 * a bound URI changes. DialogResult lets a binding set a window's dialog result. CanGrow is a
 * layout-affecting flag meant for combo boxes.
 */
using System.Reactive.Concurrency;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Toolkit.Wpf.UI.Controls;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.Extenders
{
    public static class WebBrowserExtender
    {
        public static readonly DependencyProperty BindableSourceProperty = DependencyProperty
            .RegisterAttached("BindableSource", typeof(string), typeof(WebBrowserExtender),
                new UIPropertyMetadata(null, BindableSourcePropertyChanged));

        public static string GetBindableSource(DependencyObject obj)
        {
            return (string) obj.GetValue(BindableSourceProperty);
        }

        public static void SetBindableSource(DependencyObject obj, string value)
        {
            obj.SetValue(BindableSourceProperty, value);
        }

        /// <summary>
        /// A null or empty new value is ignored, so clearing the binding does not navigate.
        /// </summary>
        public static void BindableSourcePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var uri = e.NewValue as string;
            if (string.IsNullOrEmpty(uri))
            {
                return;
            }

            // WebBrowser navigates at once on the calling thread.
            if (o is WebBrowser webBrowser)
            {
                webBrowser.Navigate(uri);
            }

            // WebView navigation is queued on ReactiveUI's main-thread scheduler instead of
            // running inside the property-change callback.
            if (o is WebView webView)
            {
                var mainThreadScheduler = RxApp.MainThreadScheduler;

                mainThreadScheduler.Schedule(() => { webView.Navigate(uri); });
            }
        }
    }

    public static class DialogCloser
    {
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached(
                "DialogResult",
                typeof(bool?),
                typeof(DialogCloser),
                new PropertyMetadata(DialogResultChanged));

        /// <summary>
        /// Setting Window.DialogResult on a window opened with ShowDialog closes that window.
        /// </summary>
        private static void DialogResultChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is Window window)
                window.DialogResult = e.NewValue as bool?;
        }

        /// <summary>
        /// Only a setter is provided, and it accepts only a Window target.
        /// </summary>
        public static void SetDialogResult(Window target, bool? value)
        {
            target.SetValue(DialogResultProperty, value);
        }
    }

    public static class ComboBoxExtender
    {
        /// <summary>
        /// Defaults to true. Because it affects measure and arrange, changing it triggers a new
        /// layout pass.
        /// </summary>
        public static readonly DependencyProperty CanGrowProperty =
            DependencyProperty.RegisterAttached(
                "CanGrow",
                typeof(bool),
                typeof(ComboBoxExtender),
                new FrameworkPropertyMetadata(true,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange));

        public static bool GetCanGrow(DependencyObject obj)
        {
            return (bool) obj.GetValue(CanGrowProperty);
        }

        /// <summary>
        /// Takes a string. Only text that bool.TryParse reads as true stores true; anything else,
        /// including null, stores false.
        /// </summary>
        public static void SetCanGrow(DependencyObject obj, string value)
        {
            obj.SetValue(CanGrowProperty, bool.TryParse(value, out var canGrow) && canGrow);
        }
    }
}
