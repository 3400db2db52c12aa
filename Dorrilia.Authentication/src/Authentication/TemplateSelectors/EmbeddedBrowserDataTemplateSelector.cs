/*
 * Chooses the WPF DataTemplate for the embedded login browser from an SsoAuthViewModel's
 * EmbeddedWebBrowser value. The three templates are supplied through settable properties.
 */
using System.Windows;
using System.Windows.Controls;
using Dorrilia.Authentication.ViewModels;
using Dorrilia.Plugins.Excel.GUI.Enumerations;

namespace Dorrilia.Authentication.TemplateSelectors
{
    public class EmbeddedBrowserDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate EdgeBrowserTemplate { get; set; }
        public DataTemplate InternetExplorerBrowserTemplate { get; set; }
        public DataTemplate EdgeChromiumBrowserTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is SsoAuthViewModel vm)
            {
                switch (vm.EmbeddedWebBrowser)
                {
                    case EmbeddedWebBrowser.Edge:
                        return this.EdgeBrowserTemplate;
                    case EmbeddedWebBrowser.InternetExplorer:
                        return this.InternetExplorerBrowserTemplate;
                    case EmbeddedWebBrowser.EdgeChromium:
                        return this.EdgeChromiumBrowserTemplate;
                }
            }
            // This fallback covers a null item, any item that is not an SsoAuthViewModel and any
            // enum value not matched above, so the Edge template is the default.
            return this.EdgeBrowserTemplate;
        }
    }
}
