/*
 * Builds the editable view model from saved data-source settings by copying each field across one
 * by one.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Classes.Settings
{
    /// <summary>
    /// Copies saved data-source settings into the view model the data-sources dialog edits.
    /// </summary>
    public static class DataSourceViewModelFactory
    {
        public static DataSourceSettingsViewModel Create(IDataSourceSettings settings)
        {
            // Null settings give a null view model rather than an empty one.
            if (settings == null) return null;
            // FeaturesUrl is copied as saved. When it is null, the view model's getter falls back
            // to the address derived from QuatavioServer.
            return new DataSourceSettingsViewModel
            {
                Name = settings.Name, IsSso = settings.IsSso, QuatavioServer = settings.QuatavioServer, AuthServer = settings.AuthServer,
                AuthSsoServer = settings.AuthSsoServer, PasswordResetUrl = settings.PasswordResetUrl, Endpoint = settings.Endpoint,
                FeaturesUrl = settings.FeaturesUrl, LaunchDarklyMobileKey = settings.LaunchDarklyMobileKey,
                LaunchDarklyRelayProxyUrl = settings.LaunchDarklyRelayProxyUrl, IsReadOnly = settings.IsReadOnly
            };
        }
    }
}
