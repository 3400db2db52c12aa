/*
 * A plain mutable record of one data source's servers, URLs and flags, kept in
 * ApplicationSettings.DataSources. The repository matches data sources by Name, so Name acts as
 * the key when one is selected or replaced.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Models
{
    internal class DataSourceSettings : IDataSourceSettings
    {
        public string AuthServer { get; set; }
        public string AuthSsoServer { get; set; }
        public string QuatavioServer { get; set; }
        public string Endpoint { get; set; }
        public string FeaturesUrl { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsSso { get; set; }
        public string LaunchDarklyMobileKey { get; set; }
        public string LaunchDarklyRelayProxyUrl { get; set; }
        public string Name { get; set; }
        public string PasswordResetUrl { get; set; }
    }
}
