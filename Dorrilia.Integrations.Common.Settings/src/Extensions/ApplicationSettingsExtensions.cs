/*
 * Finds the data source whose Name equals SelectedDataSourceName. With duplicate names the first
 * wins, and no match gives null.
 */
using System.Linq;
using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Extensions
{
    public static class ApplicationSettingsExtensions
    {
        public static IDataSourceSettings GetSelectedDataSourceSettings(this IApplicationSettings applicationSettings)
        {
            return applicationSettings.DataSources.FirstOrDefault(d => d.Name == applicationSettings.SelectedDataSourceName);
        }
    }
}
