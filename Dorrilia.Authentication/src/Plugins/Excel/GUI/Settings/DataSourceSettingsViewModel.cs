using Dorrilia.Integrations.Common.Settings.Classes;

namespace Dorrilia.Plugins.Excel.GUI.Settings
{
    /// <summary>
    /// Data-source settings as the sign-in views see them.
    /// </summary>
    public class DataSourceSettingsViewModel
    {
        /// <summary>
        /// The first page of the SSO sign-in: the SSO server with the auth service parameter, or the auth server
        /// when the data source is not SSO.
        /// </summary>
        public static string BuildFrontDoor(bool isSso, string authServer, string authSsoServer)
        {
            return isSso ? new DataSourceHelper().AppendParamToSsoIfNeeded(authSsoServer) : authServer;
        }
    }
}
