/*
 * Version 1.0 counterpart of the data source settings factory. It converts between
 * IDataSourceSettings and the V1_0 model both ways and builds default, GCP and AWS settings. It
 * also exposes the mapping from a server address to its feature service URI.
 */
using Dorrilia.Integrations.Common.Settings.Models.V1_0;

namespace Dorrilia.Integrations.Common.Settings.Interfaces.V1_0
{
    internal interface IDataSourceSettingsFactory_V1_0
    {
        DataSourceSettings_V1_0 Create(IDataSourceSettings dataSourceSettings);
        IDataSourceSettings Create(DataSourceSettings_V1_0 dataSourceSettings);
        DataSourceSettings_V1_0 GenerateDefaultDataSourceSettings();
        DataSourceSettings_V1_0 GenerateDefaultGcpDataSourceSettings();
        DataSourceSettings_V1_0 GenerateDefaultAwsDataSourceSettings();

        /// <summary>
        /// Derives the feature service URI from a QUATAVIO server address.
        /// </summary>
        string GetFeatureServiceUri(string quatavioServer);
    }
}
