/*
 * Ninject bindings for this UI assembly, mapping the WebView2 configuration provider and view
 * factory facade interfaces to concrete classes.
 */
using Dorrilia.Core.WPF.UI.Interfaces;
using Dorrilia.Core.WPF.UI.Models;
using Ninject.Modules;

namespace Dorrilia.Core.WPF.UI
{
    public class WpfModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IWebView2ConfigurationProvider>().To<WebView2ConfigurationProvider>();
            Bind<IViewFactoryFacade>().To<ViewFactoryFacade>();
        }
    }
}
