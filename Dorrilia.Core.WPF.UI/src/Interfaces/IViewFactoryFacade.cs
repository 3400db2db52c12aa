namespace Dorrilia.Core.WPF.UI.Interfaces
{
    /// <summary>
    /// What view factories need to build the views themselves.
    /// </summary>
    public interface IViewFactoryFacade
    {
        IWebView2ConfigurationProvider WebView2ConfigurationProvider { get; }
    }
}
