using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;

namespace Dorrilia.Core.WPF.UI.Interfaces
{
    /// <summary>
    /// Gives every WebView2 browser of the add-in the same environment (options and user data folder).
    /// </summary>
    public interface IWebView2ConfigurationProvider
    {
        Task<CoreWebView2Environment> GetCoreWebView2EnvironmentAsync();
    }
}
