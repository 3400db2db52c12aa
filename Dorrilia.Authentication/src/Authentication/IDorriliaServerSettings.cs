namespace Dorrilia.Authentication
{
    /// <summary>
    /// Raised with the name of the setting that changed.
    /// </summary>
    public delegate void SettingChangedEventHandler(object sender, string propertyName);

    /// <summary>
    /// Represent Dorrilia Server Configuration settings.
    /// In short, it contains Dorrilia server URLs and related info
    /// </summary>
    public interface IDorriliaServerSettings
    {
        string Name { get; set; }
        bool IsSSO { get; set; }
        /// <summary>
        /// Server address used for the session; AuthenticationRefresher names its session timeout
        /// after it.
        /// </summary>
        string QUATAVIOServer { get; set; }
        string Referer { get; }
        string AuthTicket { get; }
        string AuthServer { get; }
        string TokenURL { get; }
        string APIPath { get; }
        /// <summary>
        /// Start page loaded by the single sign-on login view.
        /// </summary>
        string Frontdoor { get; }

        string FriendlyName { get; set; }

        string PasswordResetUrl { get; set; }

        string Endpoint { get; set; }

        event SettingChangedEventHandler OnValueChanged;
    }
}
