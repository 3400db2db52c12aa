/*
 * Converts data source settings between the IDataSourceSettings interface and the V1_1 model in
 * both directions. It also builds default V1_1 data source settings, with separate GCP and AWS
 * variants.
 */
using Dorrilia.Integrations.Common.Settings.Models.V1_1;

namespace Dorrilia.Integrations.Common.Settings.Interfaces.Current
{
    internal interface IDataSourceSettingsFactory
    {
        DataSourceSettings_V1_1 Create(IDataSourceSettings dataSourceSettings);

        IDataSourceSettings Create(DataSourceSettings_V1_1 dataSourceSettings);

        DataSourceSettings_V1_1 GenerateDefaultDataSourceSettings();

        DataSourceSettings_V1_1 GenerateDefaultGcpDataSourceSettings();

        DataSourceSettings_V1_1 GenerateDefaultAwsDataSourceSettings();
    }
}
