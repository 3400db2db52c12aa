/*
 * Turns a ribbon message into a short human-readable description by matching on its runtime type.
 * Each known message type maps to a fixed string, except two that read their own data, and
 * anything unrecognised gets Not Set.
 */
namespace Dorrilia.Plugins.Excel.GUI.Factories.Ribbon
{
    using Interfaces;
    using Messages;

    public class RibbonMessageFactory : IRibbonMessageFactory
    {
        /// <summary>
        /// Cases are tested from top to bottom and the first matching type wins, so a subtype
        /// placed after its base type's case would never be reached. A null message matches no type
        /// pattern and falls through to the default.
        /// </summary>
        public string Create(IRibbonMessage message)
        {
            switch (message)
            {
                case TryLoginMessage _:
                    return "Sign in";
                case TryLogoutMessage _:
                    return "Sign out";
                case ShowDataSourcesDialogMessage _:
                    return "Authentication Settings";
                // Any connection type other than ReadOnly is described as Read/Write; only
                // ConnectionType.ReadOnly gives New Read-Only Connection.
                case CreateConnectionMessage createConnectionMessage:
                    return createConnectionMessage.ConnectionType != ConnectionType.ReadOnly
                               ? "New Read/Write Connection"
                               : "New Read-Only Connection";
                case CloneConnectionMessage _:
                    return "Clone Connection";
                case RemapConnectionMessage _:
                    return "Remap Connection";
                case PivotAndFilterMessage pivotAndFilterMessage:
                    return "Pivot And Filter";
                case RefreshWorksheetMessage _:
                    return "Refresh Current Connection";
                case SendAndRefreshMessage _:
                    return "Send and Refresh";
                case OpenUriMessage openUriMessage:
                    // A null FriendlyMessage falls back to Open Uri, Not Set, while an empty
                    // string is returned as it is.
                    return openUriMessage.FriendlyMessage ?? "Open Uri, Not Set";
                case EmailSupportMessage _:
                    return "Email Support";
                case WhatsNewMessage _:
                    return "What's New in this Version";
                case CheckForUpdatesMessage _:
                    return "Check for Updates";
                case SettingsMessage _:
                    return "Open Settings";
                case ShowAboutDialogMessage _:
                    return "Show About";
                default:
                    return "Not Set";
            }
        }
    }
}
