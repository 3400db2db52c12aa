using System.Collections.Generic;
using Dorrilia.Extensions.ProxyResolver.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    public interface IApplicationSettings
    {
        /// <summary>
        /// Gets the version of the setting file containing the application settings.
        /// </summary>
        System.Version SettingsVersion { get; }

        /// <summary>
        /// Gets information about the active workbook.
        /// </summary>
        IWorkbookSettings WorkbookSettings { get; }

        /// <summary>
        /// Gets information about the data sources. Use this to for all data source related information.
        /// </summary>
        List<IDataSourceSettings> DataSources { get; }

        /// <summary>
        /// Gets the user can connect using the Earth sign in
        /// </summary>
        bool UseUniversalLogin { get; }

        /// <summary>
        /// Gets information about the environments. Use this to for all data source related information.
        /// </summary>
        List<IEnvironmentSettings> Environments { get; }

        /// <summary>
        /// Gets the last sign in environment of the user if they're signing in with Earth
        /// </summary>
        string SelectedUniversalLoginEnvironment { get; }

        /// <summary>
        /// Gets information about the features. Use this to for all feature related information.
        /// </summary>
        List<IFeatureSettings> Features { get; } 

        /// <summary>
        /// Gets information about QuatavioTimeout settings.
        /// </summary>
        IQuatavioTimeoutSettings QuatavioTimeoutSettings { get; }
        
        /// <summary>
        /// Gets the currently selected Data source
        /// </summary>
        string SelectedDataSourceName { get; }

        /// <summary>
        /// Gets or sets the proxy settings.
        /// </summary>
        IProxyResolverSettings ProxySettings { get; set; }

        /// <summary>
        /// Unlike most members, it is settable through this interface.
        /// </summary>
        bool HasWhatsNewNotification { get; set; }
    }
}
