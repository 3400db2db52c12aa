/*
 * Exposes ObsazaUri as a read-only string.
 */
namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IObsazaUriProvider
    {
        string ObsazaUri { get; }
    }
}
