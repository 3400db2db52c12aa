using System;
using Dorrilia.Core.WPF.UI.ViewModels;
using Dorrilia.Integrations.Common.Settings.Classes;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Settings;

namespace Dorrilia.Plugins.Excel.GUI.Classes.Settings
{
    /// <summary>
    /// One data source as the data-sources dialog edits it (and as the PowerPoint add-in's sign-in takes it).
    /// </summary>
    public class DataSourceSettingsViewModel : BaseViewModel, IDataSourceSettingsViewModel, Authentication.Interfaces.IDataSourceSettingsViewModel
    {
        private string _name, _quatavioServer, _authServer, _authSsoServer, _passwordResetUrl, _endpoint, _featuresUrl;
        private bool _isSso, _isMock, _isReadOnly;

        public string Name { get => _name; set => Set(ref _name, value, nameof(Name)); }
        public string QuatavioServer { get => _quatavioServer; set => Set(ref _quatavioServer, value, nameof(QuatavioServer)); }
        public string AuthServer { get => _authServer; set => Set(ref _authServer, value, nameof(AuthServer)); }
        public string AuthSsoServer { get => _authSsoServer; set => Set(ref _authSsoServer, value, nameof(AuthSsoServer)); }
        public string PasswordResetUrl { get => _passwordResetUrl; set => Set(ref _passwordResetUrl, value, nameof(PasswordResetUrl)); }
        public string Endpoint { get => _endpoint; set => Set(ref _endpoint, value, nameof(Endpoint)); }
        /// <summary>Unless set, the server's feature service, as the settings upgrade derives it for saved data sources.</summary>
        public string FeaturesUrl { get => _featuresUrl ?? (string.IsNullOrEmpty(QuatavioServer) ? null : QuatavioServer.TrimEnd('/') + "/a/feature-access-control-service"); set => Set(ref _featuresUrl, value, nameof(FeaturesUrl)); }
        public bool IsSso { get => _isSso; set => Set(ref _isSso, value, nameof(IsSso)); }
        public bool IsMock { get => _isMock; set => Set(ref _isMock, value, nameof(IsMock)); }
        public bool IsReadOnly { get => _isReadOnly; set => Set(ref _isReadOnly, value, nameof(IsReadOnly)); }
        public string LaunchDarklyMobileKey { get; set; }
        public string LaunchDarklyRelayProxyUrl { get; set; }

        public string FrontDoor => BuildFrontDoor(IsSso, AuthServer, AuthSsoServer);

        /// <summary>The server address joined with the endpoint.</summary>
        public string APIPath => $"{QuatavioServer?.TrimEnd('/')}/{Endpoint?.TrimStart('/')}";

        /// <summary>
        /// The first page of the SSO sign-in: the SSO server with the auth service parameter, or the auth server
        /// when the data source is not SSO.
        /// </summary>
        public static string BuildFrontDoor(bool isSso, string authServer, string authSsoServer)
        {
            return isSso ? new DataSourceHelper().AppendParamToSsoIfNeeded(authSsoServer) : authServer;
        }

        /// <summary>
        /// A new basic-authentication data source with empty addresses and the API path every data source defaults to.
        /// </summary>
        public static DataSourceSettingsViewModel CreateDefaultBasicSettings(string name)
        {
            return new DataSourceSettingsViewModel { Name = name, QuatavioServer = string.Empty, AuthServer = string.Empty, AuthSsoServer = string.Empty, Endpoint = "/extensions/0/3/" };
        }

        public bool Equals(IDataSourceSettingsViewModel other)
        {
            return other != null && Name == other.Name && QuatavioServer == other.QuatavioServer && AuthServer == other.AuthServer
                   && AuthSsoServer == other.AuthSsoServer && IsSso == other.IsSso;
        }

        public bool Equals(Authentication.Interfaces.IDataSourceSettingsViewModel other) => Equals(other as IDataSourceSettingsViewModel);

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (Equals(field, value)) return;
            field = value;
            RaisePropertyChangedEvent(propertyName);
            if (propertyName == nameof(IsSso) || propertyName == nameof(AuthServer) || propertyName == nameof(AuthSsoServer))
                RaisePropertyChangedEvent(nameof(FrontDoor));
        }
    }
}
