/*
 * The four proxy modes that WebProxyResolver switches on.
 */
namespace Dorrilia.Extensions.ProxyResolver.Enum
{
    public enum SelectedProxy
    {
        None,

        Legacy,

        System,

        Override
    }
}
