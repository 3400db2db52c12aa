/*
 * Maps data source settings between the unversioned run-time form and the V1_1 serialized model,
 * and supplies three default data sources. Both mappings copy the same eleven fields one to one
 * and turn a null input into a null result. The one exception is loading, which passes
 * AuthSsoServer through BuildFrontDoor: that step clears it for the default endpoint path and
 * otherwise lets IDataSourceHelper add the auth service parameter. GetFeatureServiceUri builds the
 * feature service address from a server root.
 */
using Dorrilia.Integrations.Common.Settings.Models;
using Dorrilia.Integrations.Common.Settings.Models.V1_0;
using Dorrilia.Integrations.Common.Settings.Models.V1_1;
using System;
using Dorrilia.Integrations.Common.Settings.Classes;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces.Current;

namespace Dorrilia.Integrations.Common.Settings.Classes.Current.Factories
{
    internal class DataSourceSettingsFactory : IDataSourceSettingsFactory
    {
        private readonly IDataSourceHelper _dataSourceHelper;
        public DataSourceSettingsFactory(IDataSourceHelper dataSourceHelper)
        {
            _dataSourceHelper = dataSourceHelper;
        }

        /// <summary>
        /// Saving copies AuthSsoServer unchanged, so a value that gained the auth parameter on load
        /// is written back with it. The next load then leaves it as it is, because the helper adds
        /// the parameter only once.
        /// </summary>
        public DataSourceSettings_V1_1 Create(IDataSourceSettings dataSourceSettings)
        {
            // Returning null instead of throwing keeps a null entry in a list that
            // ApplicationSettingsFactory projects.
            if (dataSourceSettings == null)
            {
                return null;
            }

            return new DataSourceSettings_V1_1
            {
                AuthServer = dataSourceSettings.AuthServer,
                AuthSsoServer = dataSourceSettings.AuthSsoServer,
                QuatavioServer = dataSourceSettings.QuatavioServer,
                Endpoint = dataSourceSettings.Endpoint,
                IsSso = dataSourceSettings.IsSso,
                Name = dataSourceSettings.Name,
                PasswordResetUrl = dataSourceSettings.PasswordResetUrl,
                IsReadOnly = dataSourceSettings.IsReadOnly,
                FeaturesUrl = dataSourceSettings.FeaturesUrl,
                LaunchDarklyMobileKey = dataSourceSettings.LaunchDarklyMobileKey,
                LaunchDarklyRelayProxyUrl = dataSourceSettings.LaunchDarklyRelayProxyUrl
            };
        }

        public IDataSourceSettings Create(DataSourceSettings_V1_1 dataSourceSettings)
        {
            if (dataSourceSettings == null)
            {
                return null;
            }

            IDataSourceSettings settings = new DataSourceSettings
            {
                AuthServer = dataSourceSettings.AuthServer,
                AuthSsoServer = BuildFrontDoor(dataSourceSettings.AuthSsoServer),
                QuatavioServer = dataSourceSettings.QuatavioServer,
                Endpoint = dataSourceSettings.Endpoint,
                IsSso = dataSourceSettings.IsSso,
                Name = dataSourceSettings.Name,
                PasswordResetUrl = dataSourceSettings.PasswordResetUrl,
                IsReadOnly = dataSourceSettings.IsReadOnly,
                FeaturesUrl = dataSourceSettings.FeaturesUrl,
                LaunchDarklyMobileKey = dataSourceSettings.LaunchDarklyMobileKey,
                LaunchDarklyRelayProxyUrl = dataSourceSettings.LaunchDarklyRelayProxyUrl
            };

            return settings;
        }

        /// <summary>
        /// Two cases give an empty string: a null or empty value, and a value ending in
        /// /extensions/0/3/, the Endpoint the defaults use. Anything else goes to the helper, so
        /// abc becomes abc?svcId=auth. A whitespace-only value passes this check and comes back as
        /// ?svcId=auth after trimming.
        /// </summary>
        internal virtual string BuildFrontDoor(string authSsoServer)
        {
            if (string.IsNullOrEmpty(authSsoServer) || authSsoServer.EndsWith("/extensions/0/3/"))
            {
                return string.Empty;
            }

            return _dataSourceHelper.AppendParamToSsoIfNeeded(authSsoServer);
        }

        /// <summary>
        /// Default is the first of the three defaults that ApplicationSettingsFactory adds, so it
        /// becomes the selected data source in new settings. All three defaults start read-only and
        /// not SSO, with an empty AuthSsoServer.
        /// </summary>
        public virtual DataSourceSettings_V1_1 GenerateDefaultDataSourceSettings()
        {
            return new DataSourceSettings_V1_1
            {
                Name = "Default",
                QuatavioServer = "https://us1a.app.modelhub.example",
                Endpoint = "/extensions/0/3/",
                AuthServer = "https://auth.modelhub.example",
                AuthSsoServer = "",
                PasswordResetUrl = "https://sdp.modelhub.example/launchpad/ResetPassword.action",
                IsSso = false,
                FeaturesUrl = "https://us1a.app.modelhub.example/a/feature-access-control-service",
                IsReadOnly = true,
                LaunchDarklyMobileKey = "YOUR_LAUNCHDARKLY_MOBILE_KEY",
                LaunchDarklyRelayProxyUrl = "https://us1a.app.modelhub.example/launch-darkly-relay-proxy",
            };
        }

        /// <summary>
        /// This has the same shape as the first default with other server values, and it shares
        /// that default's relay proxy value.
        /// </summary>
        public virtual DataSourceSettings_V1_1 GenerateDefaultGcpDataSourceSettings()
        {
            return new DataSourceSettings_V1_1
            {
                Name = "Other",
                QuatavioServer = "https://google.modelhub.example",
                Endpoint = "/extensions/0/3/",
                AuthServer = "https://google.modelhub.example",
                AuthSsoServer = "",
                PasswordResetUrl = "https://google.modelhub.example/launchpad/ResetPassword.action",
                IsSso = false,
                FeaturesUrl = "https://google.modelhub.example/a/feature-access-control-service",
                IsReadOnly = true,
                LaunchDarklyMobileKey = "YOUR_LAUNCHDARKLY_MOBILE_KEY",
                LaunchDarklyRelayProxyUrl = "https://us1a.app.modelhub.example/launch-darkly-relay-proxy",
            };
        }

        public virtual DataSourceSettings_V1_1 GenerateDefaultAwsDataSourceSettings()
        {
            return new DataSourceSettings_V1_1
            {
                Name = "AST",
                QuatavioServer = "https://amazon.modelhub.example",
                Endpoint = "/extensions/0/3/",
                AuthServer = "https://amazon.modelhub.example",
                AuthSsoServer = "",
                PasswordResetUrl = "https://amazon.modelhub.example/launchpad/ResetPassword.action",
                IsSso = false,
                FeaturesUrl = "https://amazon.modelhub.example/a/feature-access-control-service",
                IsReadOnly = true,
                LaunchDarklyMobileKey = "YOUR_LAUNCHDARKLY_MOBILE_KEY",
                LaunchDarklyRelayProxyUrl = "https://us1a.app.modelhub.example/launch-darkly-relay-proxy",
            };
        }

        /// <summary>
        /// TrimEnd drops every trailing slash before the fixed path is appended, so roots ending in
        /// no slash, one slash or two slashes all give the same result.
        /// </summary>
        public string GetFeatureServiceUri(string quatavioServer)
        {
            // Throws if quatavioServer is null.
            return quatavioServer.TrimEnd('/') + "/a/feature-access-control-service";
        }
    }
}
