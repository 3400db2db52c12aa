/*
 * Exposes a base URI as a read-only string.
 */
namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IBaseUriProvider
    {
        string BaseUri { get; }
    }
}
