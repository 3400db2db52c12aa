using System.Collections.Generic;

namespace Dorrilia.Integrations.Common.Settings.Interfaces
{
    /// <summary>
    /// Repository for read and write operations for the settings.
    /// </summary>
    public interface IApplicationSettingsRepository
    {
        /// <summary>
        /// Loads settings from latest version of file.
        /// </summary>
        /// <returns>Latest application settings.</returns>
        IApplicationSettings LoadSettings();

        /// <summary>
        /// Loads the developer options (none are stored, so they are the defaults).
        /// </summary>
        IDeveloperSettings LoadDeveloperSettings();

        /// <summary>
        /// Stores all available data sources and selected data source.
        /// </summary>
        void SaveDataSourceSettings(IDataSourceSettings selectedDataSource, IEnumerable<IDataSourceSettings> dataSources, bool useUniversalLogin, IEnvironmentSettings selectedUniversalLoginEnvironment);

        /// <summary>
        /// Updates data source in the settings.
        /// </summary>
        /// <param name="dataSource">Data source to be updated.</param>
        bool UpdateDataSourceSetting(IDataSourceSettings dataSource);

        /// <summary>
        /// Stores default settings for the Add-In.
        /// </summary>
        /// <param name="defaultWorkbookSettings">Workbook settings to be saved as default.</param>
        void SaveDefaultWorkbookSettings(IWorkbookSettings defaultWorkbookSettings);

        /// <summary>
        /// Persists only the HasWhatsNewNotification flag.
        /// </summary>
        void SaveHasWhatsNewNotificationSettings(bool hasWhatsNewNotification);

        /// <summary>
        /// Adds the feature when it is new and updates it otherwise. The result reports success.
        /// </summary>
        bool AddOrUpdateFeatureSettings(IFeatureSettings featureSetting);

        string GetProductName();
        string GetProductVersion();
    }
}
