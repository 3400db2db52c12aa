/*
 * Supplies six help and community addresses as plain strings rather than Uri objects, so the type
 * enforces no format.
 */
namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface IHelpUriProvider
    {
        string HelpUri { get; }
        string AskTheCommunityUri { get; }
        string ExtensionsTrainingUri { get; }
        string ExtensionsInfoUri { get; }
        string OnlineHelpUri { get; }
        string ConnectionHelpUri { get; }
    }
}
