/*
 * Converts universal-login environments between the stored V1_1 model and the IEnvironmentSettings
 * interface, field by field, and yields the built-in environment list used to seed settings. Both
 * conversions copy the same eleven properties. A property added to either model must be added to
 * both methods, or it is dropped on a round trip. Null input gives null output.
 */
using System.Collections.Generic;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces.Current;
using Dorrilia.Integrations.Common.Settings.Models;
using Dorrilia.Integrations.Common.Settings.Models.V1_1;

namespace Dorrilia.Integrations.Common.Settings.Classes.Current.Factories
{
    /// <summary>
    /// Maps universal-login environments between the V1_1 model and the interface, and builds the
    /// built-in environment.
    /// </summary>
    internal class EnvironmentSettingsFactory : IEnvironmentSettingsFactory
    {
        /// <summary>
        /// Interface to model. Each value is copied as it is, with no defaults filled in for
        /// missing values.
        /// </summary>
        public EnvironmentSettings_V1_1 Create(IEnvironmentSettings environmentSettings)
        {
            if (environmentSettings == null)
            {
                // A null environment maps to null rather than to an empty model, so callers must
                // check the result.
                return null;
            }

            // A new object is built on each call, so changing the result never touches the source.
            return new EnvironmentSettings_V1_1
            {
                Am365IngressPath = environmentSettings.Am365IngressPath,
                AuthBaseUrl = environmentSettings.AuthBaseUrl,
                AuthClientId = environmentSettings.AuthClientId,
                AuthClientName = environmentSettings.AuthClientName,
                BaseUrl = environmentSettings.BaseUrl,
                QuatavioIngressPath = environmentSettings.QuatavioIngressPath,
                FeaturesUrl = environmentSettings.FeaturesUrl,
                LaunchDarklyMobileKey = environmentSettings.LaunchDarklyMobileKey,
                LaunchDarklyRelayProxyUrl = environmentSettings.LaunchDarklyRelayProxyUrl,
                Name = environmentSettings.Name,
                UniversalLoginBaseUrl = environmentSettings.UniversalLoginBaseUrl
            };
        }

        /// <summary>
        /// Model to interface, producing the concrete EnvironmentSettings. It is the reverse of the
        /// method above, property for property.
        /// </summary>
        public IEnvironmentSettings Create(EnvironmentSettings_V1_1 environmentSettings)
        {
            if (environmentSettings == null)
            {
                return null;
            }

            return new EnvironmentSettings
            {
                Am365IngressPath = environmentSettings.Am365IngressPath,
                AuthBaseUrl = environmentSettings.AuthBaseUrl,
                AuthClientId = environmentSettings.AuthClientId,
                AuthClientName = environmentSettings.AuthClientName,
                BaseUrl = environmentSettings.BaseUrl,
                QuatavioIngressPath = environmentSettings.QuatavioIngressPath,
                FeaturesUrl = environmentSettings.FeaturesUrl,
                LaunchDarklyMobileKey = environmentSettings.LaunchDarklyMobileKey,
                LaunchDarklyRelayProxyUrl = environmentSettings.LaunchDarklyRelayProxyUrl,
                Name = environmentSettings.Name,
                UniversalLoginBaseUrl = environmentSettings.UniversalLoginBaseUrl
            };
        }

        /// <summary>
        /// One environment per built-in region; its addresses match the default data source of the
        /// same name. UniversalLoginBaseUrl ends in a slash, as the login pages are appended to it.
        /// </summary>
        public IEnumerable<EnvironmentSettings_V1_1> GenerateDefaultEnvironmentSettings()
        {
            // This is the only built-in entry. The V1_1 upgrader selects the first entry's Name,
            // so this one becomes the selected environment. AuthClientId is not set here and keeps
            // its default value.
            yield return new EnvironmentSettings_V1_1
            {
                Name = "Default",
                BaseUrl = "https://us1a.app.modelhub.example",
                QuatavioIngressPath = "/extensions/0/3/",
                Am365IngressPath = "/am365/",
                AuthBaseUrl = "https://auth.modelhub.example",
                AuthClientName = "ExcelAddIn",
                FeaturesUrl = "https://us1a.app.modelhub.example/a/feature-access-control-service",
                LaunchDarklyMobileKey = "YOUR_LAUNCHDARKLY_MOBILE_KEY",
                LaunchDarklyRelayProxyUrl = "https://us1a.app.modelhub.example/launch-darkly-relay-proxy",
                UniversalLoginBaseUrl = "https://us1a.app.modelhub.example/universal-login/"
            };
        }
    }
}
