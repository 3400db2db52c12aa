/*
 * Turns resolver settings into an XML string and back.
 */
namespace Dorrilia.Extensions.ProxyResolver.Interfaces
{
    public interface IProxyResolverSettingsSerializer
    {
        IProxyResolverSettings DeserializeFromXml(string xml);

        string SerializeToXml(IProxyResolverSettings settings);
    }
}
