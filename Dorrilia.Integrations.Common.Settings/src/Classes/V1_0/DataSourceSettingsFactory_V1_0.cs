/*
 * Produces the three built-in data source definitions, named Default, Other and AST, and derives a
 * source's feature-service address from its server address. Each built-in source is non-SSO and
 * read-only, uses the same Endpoint path and has an empty AuthSsoServer. The generator methods are
 * virtual, so a subclass can replace any built-in definition.
 */
using System;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces.V1_0;
using Dorrilia.Integrations.Common.Settings.Models.V1_0;
using Ninject;

namespace Dorrilia.Integrations.Common.Settings.Classes.V1_0
{
    internal class DataSourceSettingsFactory_V1_0 : IDataSourceSettingsFactory_V1_0
    {
        private readonly IDataSourceHelper _dataSourceHelper;
        public DataSourceSettingsFactory_V1_0(IDataSourceHelper dataSourceHelper)
        {
            _dataSourceHelper = dataSourceHelper;
        }

        /// <summary>
        /// Each call returns a new object, so a caller such as the upgrader can modify the result
        /// without affecting later calls.
        /// </summary>
        public virtual DataSourceSettings_V1_0 GenerateDefaultDataSourceSettings()
        {
            return new DataSourceSettings_V1_0
            {
                Name = "Default",
                QuatavioServer = "https://app.vendor.example",
                Endpoint = "/extensions/0/3/",
                AuthServer = "https://auth.vendor.example",
                AuthSsoServer = "",
                PasswordResetUrl = "https://sdp.vendor.example/launchpad/ResetPassword.action",
                IsSso = false,
                FeaturesUrl = "https://app.vendor.example/a/feature-access-control-service",
                IsReadOnly = true
            };
        }

        /// <summary>
        /// Here AuthServer equals QuatavioServer, whereas in the Default source the two addresses
        /// differ.
        /// </summary>
        public virtual DataSourceSettings_V1_0 GenerateDefaultGcpDataSourceSettings()
        {
            return new DataSourceSettings_V1_0
            {
                Name = "Other",
                QuatavioServer = "https://gcp.vendor.example",
                Endpoint = "/extensions/0/3/",
                AuthServer = "https://gcp.vendor.example",
                AuthSsoServer = "",
                PasswordResetUrl = "https://gcp.vendor.example/launchpad/ResetPassword.action",
                IsSso = false,
                FeaturesUrl = "https://gcp.vendor.example/a/feature-access-control-service",
                IsReadOnly = true
            };
        }

        public virtual DataSourceSettings_V1_0 GenerateDefaultAwsDataSourceSettings()
        {
            return new DataSourceSettings_V1_0
            {
                Name = "AST",
                QuatavioServer = "https://aws.vendor.example",
                Endpoint = "/extensions/0/3/",
                AuthServer = "https://aws.vendor.example",
                AuthSsoServer = "",
                PasswordResetUrl = "https://aws.vendor.example/launchpad/ResetPassword.action",
                IsSso = false,
                FeaturesUrl = "https://aws.vendor.example/a/feature-access-control-service",
                IsReadOnly = true
            };
        }

        /// <summary>
        /// Removes every trailing slash before appending the path, so a server ending in two
        /// slashes still yields a single slash before a/feature-access-control-service. An empty
        /// string yields just /a/feature-access-control-service, and null throws
        /// NullReferenceException.
        /// </summary>
        public string GetFeatureServiceUri(string quatavioServer)
        {
            return quatavioServer.TrimEnd('/') + "/a/feature-access-control-service";
        }
    }
}
