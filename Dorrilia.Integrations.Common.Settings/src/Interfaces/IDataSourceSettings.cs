/*
 * Settings for one data source: its QUATAVIO, auth, SSO and password reset addresses, endpoint,
 * feature service values and a read-only flag. Only IsSso, AuthSsoServer, the two LaunchDarkly
 * values and IsReadOnly can be set after creation.
 */
namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    /// <summary>
    /// Information about particular data source.
    /// </summary>
    public interface IDataSourceSettings
    {
        string Name { get; }
        bool IsSso { get; set; }
        string QuatavioServer { get; }
        string AuthServer { get; }
        string AuthSsoServer { get; set; }
        string PasswordResetUrl { get; }
        string Endpoint { get; }
        string FeaturesUrl { get; }
        string LaunchDarklyMobileKey { get; set; }
        string LaunchDarklyRelayProxyUrl { get; set; }
        bool IsReadOnly { get; set; }
    }
}
