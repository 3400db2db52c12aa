/*
 * Supplies the What's New address as a single string.
 */
namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IWhatsNewUriProvider
    {
        string WhatsNewUri { get; }
    }
}
