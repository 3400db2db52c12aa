/*
 * Read-only access to the shared UI strings: a date format, plus labels and messages for refresh
 * time, connection remapping, list selection, the Close, Cancel, Ok and Remap commands, upgrading
 * the add-in, and login and logout errors.
 */
namespace Dorrilia.Integrations.Common.UI.Interfaces
{
    /// <summary>
    /// Provides easy access to the application shared strings
    /// </summary>
    public interface ISharedStringProvider
    {
        string DateFormat { get; }

        string LastRefreshed { get; }

        string RemapConnections { get; }


        string RemapConnectionsDescription { get; }

        string AvailableConnections_0 { get; }

        string UnmappedConnections_0 { get; }

        string PleaseSelectAValidItemFromTheList { get; }

        string Close { get; }

        string Cancel { get; }

        string Ok { get; }

        string UpgradeAddin { get; }

        string Remap { get; }

        string ErrorLoggingInTitle { get; }

        string ErrorLoggingInMessage { get; }

        string ErrorLoggingOut { get; }

        string ErrorLoggingOutMessage { get; }
    }
}
