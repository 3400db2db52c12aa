using Dorrilia.Authentication;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Dorrilia.Office.AddIn.Classes
{
    /// <summary>
    /// Describes one server connection. An SSO connection uses FriendlyName to build its SAML
    /// paths, and a basic connection uses PasswordResetUrl.
    /// </summary>
    public class ServerSettings : IDorriliaServerSettings
    {
        #region Constants

        private const string DEFSETTINGS_QUATAVIO = "https://app.vendor.example";

        private const string DEFSETTINGS_BASIC_AUTHSERVER = "https://auth.vendor.example";

        private const string DEFSETTINGS_BASIC_RESETURL = "https://portal.vendor.example/launchpad/ResetPassword.action";

        private const string DEFSETTINGS_SSO_AUTHSERVER = "https://portal.vendor.example";

        /// <summary>
        /// No leading slash here, because APIPath inserts the separator between QUATAVIOServer and this
        /// endpoint.
        /// </summary>
        private const string DEFSETTINGS_ENDPOINT = "extensions/0/3/";

        private const string KEY_SSO_REFERER = "{0}/frontdoor/saml/{1}";
        private const string KEY_SSO_FRONTDOOR = "{0}/frontdoor/saml/{1}?svcId=auth";
        private const string KEY_SSO_AUTHTICKET = "cas/authenticate?ticket=";
        private const string KEY_SSO_TOKENURL = "cas/authenticate";

        #endregion

        /// <summary>
        /// Name of the connection
        /// </summary>
        public string Name
        {
            get => _name;
            set
            {
                // Equal values return early, so no OnValueChanged event is raised. Each setter
                // follows the same pattern.
                if (_name == value) { return; }
                _name = value;
                CallValueChanged();
            }
        }

        public static ServerSettings CreateDefaultSSOSettings(string connectionName, string friendlyName)
        {
            // SSO defaults leave the reset URL empty. The settings file never stores a reset URL
            // for SSO connections.
            return new ServerSettings(connectionName, DEFSETTINGS_QUATAVIO, true, DEFSETTINGS_SSO_AUTHSERVER, "", friendlyName, DEFSETTINGS_ENDPOINT);
        }

        public static ServerSettings CreateDefaultBasicSettings(string connectionName)
        {
            return new ServerSettings(connectionName, DEFSETTINGS_QUATAVIO, false, DEFSETTINGS_BASIC_AUTHSERVER, DEFSETTINGS_BASIC_RESETURL, "", DEFSETTINGS_ENDPOINT);
        }

        /// <summary>
        /// QUATAVIO server to connect to
        /// </summary>
        public string QUATAVIOServer
        {
            get => _quatavioServer;
            set
            {
                if (_quatavioServer == value) { return; }
                _quatavioServer = value;
                CallValueChanged();
            }
        }

        public bool IsSSO
        {
            get => _isSSO;
            set
            {
                if (_isSSO == value) { return; }
                _isSSO = value;
                CallValueChanged();
            }
        }

        /// <summary>
        /// Authentication server to connect to
        /// </summary>
        public string AuthServer
        {
            get => _authServer;
            set
            {
                if (_authServer == value) { return; }
                _authServer = value;
                CallValueChanged();
            }
        }

        public string FriendlyName
        {
            get => _friendlyName;
            set
            {
                if (_friendlyName == value) { return; }
                _friendlyName = value;
                CallValueChanged();
            }
        }

        /// <summary>
        /// API endpoint to connect to
        /// </summary>
        public string Endpoint
        {
            get => _endpoint;
            set
            {
                if (_endpoint == value) { return; }
                _endpoint = value;
                CallValueChanged();
            }
        }

        public string Frontdoor
        {
            // Only defined for SSO, otherwise empty. If AuthServer ends with a slash the result
            // contains a double slash, and the loader trims trailing slashes to prevent this.
            get { return _isSSO ? string.Format(KEY_SSO_FRONTDOOR, AuthServer, FriendlyName) : string.Empty; }
        }

        public string Referer
        {
            get { return _isSSO ? string.Format(KEY_SSO_REFERER, AuthServer, FriendlyName) : string.Empty; }
        }

        public string APIPath
        {
            get
            {
                // An empty endpoint is replaced with the default and stored without raising
                // OnValueChanged. Reading APIPath can therefore change Endpoint without any
                // notification.
                if (string.IsNullOrEmpty(_endpoint))
                {
                    _endpoint = DEFSETTINGS_ENDPOINT;
                }
                return string.Format("{0}/{1}", QUATAVIOServer, _endpoint);
            }
        }

        public string AuthTicket
        {
            get { return _isSSO ? KEY_SSO_AUTHTICKET : string.Empty; }
        }

        public string TokenURL
        {
            get { return _isSSO ? KEY_SSO_TOKENURL : string.Empty; }
        }

        public string PasswordResetUrl
        {
            get => _passResetUrl;
            set
            {
                if (_passResetUrl == value) { return; }
                _passResetUrl = value;
                CallValueChanged();
            }
        }

        /// <summary>
        /// Event to tell the data source has changed
        /// </summary>
        public event SettingChangedEventHandler OnValueChanged;

        private string _name = string.Empty;
        private string _quatavioServer = string.Empty;
        /// <summary>
        /// A new connection starts as SSO. This matches the loader's default when the IsSSO
        /// attribute is missing.
        /// </summary>
        private bool _isSSO = true;
        private string _authServer = string.Empty;
        private string _friendlyName = string.Empty;
        private string _passResetUrl = string.Empty;
        private string _endpoint = string.Empty;

        /// <summary>
        /// Create an DorriliaServerSettings filling in the basic information when known.
        /// </summary>
        public ServerSettings()
        {
        }

        /// <summary>
        /// Create an DorriliaServerSettings filling in the basic information when known.
        /// </summary>
        /// <param name="name">The name used to refer to this Data Source</param>
        /// <param name="quatavioUrl">The url for the QUATAVIO server to request the data from</param>
        /// <param name="isSSO"></param>
        /// <param name="authUrl">The url to the server which provides the authentication ticket/token</param>
        /// <param name="passResetUrl">The url to reset the password (if not sso)</param>
        /// <param name="friendlyName">The friendly name (if sso)</param>
        /// <param name="endpoint">The endpoint for calling the QUATAVIO servers</param>
        public ServerSettings(string name, string quatavioUrl, bool isSSO, string authUrl, string passResetUrl, string friendlyName, string endpoint)
        {
            Name = name;
            QUATAVIOServer = quatavioUrl;
            // The values are assigned through the setters, but no handler can be attached during
            // construction, so no event reaches anyone.
            IsSSO = isSSO;
            AuthServer = authUrl;
            PasswordResetUrl = passResetUrl;
            FriendlyName = friendlyName;
            Endpoint = endpoint;
        }

        /// <summary>
        /// Flag that the data source has changed and call the changed event
        /// </summary>
        /// <param name="propertyName">the property which has been notified</param>
        [ExcludeFromCodeCoverage]
        private void CallValueChanged([CallerMemberName] string propertyName = null)
        {
            OnValueChanged?.Invoke(this, propertyName);
        }

        /// <summary>
        /// Return the name of the connection
        /// </summary>
        /// <returns>Name of the connection</returns>
        public override string ToString()
        {
            return Name;
        }
    }
}
