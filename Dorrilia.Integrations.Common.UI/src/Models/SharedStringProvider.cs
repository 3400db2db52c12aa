/*
 * Supplies fixed English UI text for shared use. Most values are get-only auto-properties
 * initialized once, while the login and logout error texts are expression-bodied and return the
 * same literal on each read.
 */
using Dorrilia.Integrations.Common.UI.Interfaces;

namespace Dorrilia.Integrations.Common.UI.Models
{
    public class SharedStringProvider : ISharedStringProvider
    {
        /// <summary>
        /// Custom format: two-digit day, abbreviated month name taken from the formatting culture,
        /// then 24-hour hours and minutes, with no year or seconds.
        /// </summary>
        public string DateFormat { get; } = "dd MMM HH:mm";

        public string LastRefreshed { get; } = "Last refreshed";

        public string RemapConnections { get; } = "Remap Connections";

        public string RemapConnectionsDescription { get; } = "The connections If this workbook could not be re-established. Either remap the connections, or log in to the environment which was used to create these connections.";

        /// <summary>
        /// Names ending in _0 are composite format strings with one {0} placeholder; formatting
        /// with 3 gives "Available Connections (3)".
        /// </summary>
        public string AvailableConnections_0 { get; } = "Available Connections ({0})";

        public string UnmappedConnections_0 { get; } = "Unmapped Connections ({0})";

        public string PleaseSelectAValidItemFromTheList { get; } = "Please select a valid item from the list";

        public string Close { get; } = "Close";

        public string Cancel { get; } = "Cancel";

        public string Ok { get; } = "OK";

        public string UpgradeAddin { get; } = "Upgrade Your Add-in";

        public string Remap { get; } = "Remap";
        public string ErrorLoggingInTitle => "Error Logging In";
        public string ErrorLoggingInMessage => "There was an error when logging in.  If the problem persists, please contact Dorrilia Support";
        public string ErrorLoggingOut => "Error Logging Out";
        public string ErrorLoggingOutMessage => "There was an error when logging out.  If the problem persists, please contact Dorrilia Support";
    }
}
