/*
 * Converts data source settings between the runtime and stored version-1.0 forms, and supplies
 * three built-in data source definitions. Only the stored-to-runtime direction rewrites the SSO
 * server, through BuildFrontDoor and the injected helper; both directions copy every other field
 * unchanged. The default generators and BuildFrontDoor are virtual, so they can be overridden.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces.V1_0;
using Dorrilia.Integrations.Common.Settings.Models;
using Dorrilia.Integrations.Common.Settings.Models.V1_0;

namespace Dorrilia.Integrations.Common.Settings.Classes.V1_0.Factories
{
	internal class DataSourceSettingsFactory_V1_0 : IDataSourceSettingsFactory_V1_0
	{
		private readonly IDataSourceHelper _dataSourceHelper;

		public DataSourceSettingsFactory_V1_0(IDataSourceHelper dataSourceHelper)
		{
			_dataSourceHelper = dataSourceHelper;
		}
		
		/// <summary>
		/// A null input yields null. AuthSsoServer is copied raw, without the rewrite that the
		/// other direction applies.
		/// </summary>
		public DataSourceSettings_V1_0 Create(IDataSourceSettings dataSourceSettings)
		{
			if (dataSourceSettings == null)
			{
				return null;
			}

			return new DataSourceSettings_V1_0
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
			};
		}

		public IDataSourceSettings Create(DataSourceSettings_V1_0 dataSourceSettings)
		{
			if (dataSourceSettings == null)
			{
				return null;
			}

			return new DataSourceSettings()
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
			};
		}

		internal virtual string BuildFrontDoor(string authSsoServer)
		{
			if (string.IsNullOrEmpty(authSsoServer) || authSsoServer.EndsWith("/extensions/0/3/"))
			{
				return string.Empty;
			}

			return _dataSourceHelper.AppendParamToSsoIfNeeded(authSsoServer);
		}

		/// <summary>
		/// A read-only, non-SSO source named Default with an empty SSO server.
		/// ApplicationSettingsFactory_V1_0 lists it first, so it becomes the selected source.
		/// </summary>
		public virtual DataSourceSettings_V1_0 GenerateDefaultDataSourceSettings()
		{
			return new DataSourceSettings_V1_0
			{
				Name = "Default",
				QuatavioServer = "https://us1a.app.example",
				Endpoint = "/extensions/0/3/",
				AuthServer = "https://auth.example",
				AuthSsoServer = "",
				PasswordResetUrl = "https://sdp.example/launchpad/ResetPassword.action",
				IsSso = false,
				FeaturesUrl = "https://us1a.app.example/a/feature-access-control-service",
				IsReadOnly = true
			};
		}

		/// <summary>
		/// Has the same shape as the default source, named Other, with every URL on one host.
		/// </summary>
		public virtual DataSourceSettings_V1_0 GenerateDefaultGcpDataSourceSettings()
		{
			return new DataSourceSettings_V1_0
			{
				Name = "Other",
				QuatavioServer = "https://gcp.example",
				Endpoint = "/extensions/0/3/",
				AuthServer = "https://gcp.example",
				AuthSsoServer = "",
				PasswordResetUrl = "https://gcp.example/launchpad/ResetPassword.action",
				IsSso = false,
				FeaturesUrl = "https://gcp.example/a/feature-access-control-service",
				IsReadOnly = true
			};
		}

		/// <summary>
		/// Has the same shape again, named AST.
		/// </summary>
		public virtual DataSourceSettings_V1_0 GenerateDefaultAwsDataSourceSettings()
		{
			return new DataSourceSettings_V1_0
			{
				Name = "AST",
				QuatavioServer = "https://aws.example",
				Endpoint = "/extensions/0/3/",
				AuthServer = "https://aws.example",
				AuthSsoServer = "",
				PasswordResetUrl = "https://aws.example/launchpad/ResetPassword.action",
				IsSso = false,
				FeaturesUrl = "https://aws.example/a/feature-access-control-service",
				IsReadOnly = true
			};
		}

		public string GetFeatureServiceUri(string quatavioServer)
		{
			return $"{quatavioServer.TrimEnd('/')}/a/feature-access-control-service";
		}
	}
}
