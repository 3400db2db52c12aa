/*
 * Contract for choosing the IWebProxy to use when requesting a given URL.
 */
using System.Net;

namespace Dorrilia.Extensions.ProxyResolver.Interfaces
{
    public interface IProxyResolver
    {
        IWebProxy ResolveProxy(string url);
    }
}
