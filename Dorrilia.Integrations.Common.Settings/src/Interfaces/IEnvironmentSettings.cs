/*
 * Settings for one named environment: base, auth and universal login URLs, client id and name,
 * ingress paths and feature service values. Every member is settable except QuatavioIngressPath
 * and FeaturesUrl, which are read-only.
 */
namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    /// <summary>
    /// Information about particular environment.
    /// </summary>
    public interface IEnvironmentSettings
    {
        string Am365IngressPath { get; set; }
        string AuthBaseUrl { get; set; }
        string AuthClientId { get; set; }
        string AuthClientName { get; set; }
        string BaseUrl { get; set; }
        string QuatavioIngressPath { get; }
        string FeaturesUrl { get; }
        string LaunchDarklyMobileKey { get; set; }
        string LaunchDarklyRelayProxyUrl { get; set; }
        string Name { get; set; }
        string UniversalLoginBaseUrl { get; set; }
    }
}
