/*
 * Chooses the WPF DataTemplate for an SsoAuthViewModel from its EmbeddedWebBrowser value, using
 * the three templates set through this selector's properties. Any other item, or a browser value
 * outside the enum's named members, falls back to the Edge template.
 */
using System.Windows;
using System.Windows.Controls;

using Dorrilia.Plugins.Excel.GUI.Enumerations;
using Dorrilia.Plugins.Excel.GUI.ViewModels;

namespace Dorrilia.Plugins.Excel.GUI.TemplateSelectors
{
    public class EmbeddedBrowserDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate EdgeBrowserTemplate { get; set; }
        public DataTemplate InternetExplorerBrowserTemplate { get; set; }
        public DataTemplate EdgeChromiumBrowserTemplate { get; set; }

        /// <summary>
        /// For example, a view model set to EdgeChromium gets EdgeChromiumBrowserTemplate, while a
        /// null item fails the as-cast and gets EdgeBrowserTemplate.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var ssoAuthViewModel = item as SsoAuthViewModel;
            if (ssoAuthViewModel != null)
            {
                switch (ssoAuthViewModel.EmbeddedWebBrowser)
                {
                    case EmbeddedWebBrowser.Edge:
                        return EdgeBrowserTemplate;
                    case EmbeddedWebBrowser.InternetExplorer:
                        return InternetExplorerBrowserTemplate;
                    case EmbeddedWebBrowser.EdgeChromium:
                        return EdgeChromiumBrowserTemplate;
                    default:
                        return EdgeBrowserTemplate;
                }
            }

            return EdgeBrowserTemplate;
        }
    }
}
