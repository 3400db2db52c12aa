/*
 * Holds the injected WebView2 configuration provider behind a read-only property; WpfModule binds
 * this class to IViewFactoryFacade.
 */
using Dorrilia.Core.WPF.UI.Interfaces;

namespace Dorrilia.Core.WPF.UI.Models
{
    public class ViewFactoryFacade : IViewFactoryFacade
    {
        public ViewFactoryFacade(IWebView2ConfigurationProvider webView2ConfigurationProvider)
        {
            WebView2ConfigurationProvider = webView2ConfigurationProvider;
        }

        public IWebView2ConfigurationProvider WebView2ConfigurationProvider { get; }
    }
}
