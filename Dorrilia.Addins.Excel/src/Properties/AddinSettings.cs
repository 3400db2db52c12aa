/*
 * Holds the server and path settings as settable properties on one shared Default instance. Every
 * server defaults to the local machine, and the SSO settings default to empty strings.
 */
namespace Dorrilia.Addins.Excel.Properties
{
    /// <summary>
    /// Where the add-in finds the planning server. EXTENSIONS_API_PATH is the API edition the
    /// Quatavio client speaks (extensions/0/1).
    /// </summary>
    public class AddinSettings
    {
        /// <summary>
        /// Default is created once, on first use of the type, and its properties are changed in
        /// place, so every reader sees the same values.
        /// </summary>
        public static AddinSettings Default { get; } = new AddinSettings();

        public string APIURL { get; set; } = "http://127.0.0.1/";
        public string EXTENSIONS_API_SERVER { get; set; } = "http://127.0.0.1/";
        public string EXTENSIONS_API_PATH { get; set; } = "extensions/0/1";
        public string AUTHENTICATION_API_SERVER { get; set; } = "http://127.0.0.1/";
        public string AUTHENTICATION_API_PATH { get; set; } = "/token/authenticate";
        public string AUTHENTICATION_TOKEN_REFRESH_API_PATH { get; set; } = "/token/refresh";
        public string SSO_AUTHENTICATION_PATH_FORMAT { get; set; } = string.Empty;
        public string SSO_AUTHENTICATION_FRIENDLY_NAME { get; set; } = string.Empty;
        public string SSO_CONFIRMATION_PATH { get; set; } = string.Empty;
    }
}
