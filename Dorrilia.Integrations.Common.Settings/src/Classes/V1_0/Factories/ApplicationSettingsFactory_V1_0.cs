/*
 * Converts whole application settings between the runtime interface form and the stored
 * version-1.0 model, and builds the default stored settings. Each section goes to its own factory:
 * data sources use the injected data source factory, while workbook, feature, timeout and proxy
 * sections use static version-1.0 factories. Defaults are built in a virtual method, so a subclass
 * can replace them.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces.V1_0;
using Dorrilia.Integrations.Common.Settings.Models;
using Dorrilia.Integrations.Common.Settings.Models.V1_0;

namespace Dorrilia.Integrations.Common.Settings.Classes.V1_0.Factories
{
	internal class ApplicationSettingsFactory_V1_0 : IApplicationSettingsFactory_V1_0
	{
		/// <summary>
		/// Supplies both directions of data source conversion and the three default data sources.
		/// </summary>
		private readonly IDataSourceSettingsFactory_V1_0 _dataSourceSettingsFactory;

		private const string DefaultProxyFeatureName = "DefaultProxy";
		private const string ReplaceFormulaOnUpgradeFeatureName = "ReplaceFormulaOnUpgrade";
		private const string WriteBackFeatureName = "WriteBack";
		private const string TenantLoggingFeatureName = "TenantLogging";
		private const string MultiSheetFeatureName = "Multi-Sheet";

		public ApplicationSettingsFactory_V1_0(IDataSourceSettingsFactory_V1_0 dataSourceSettingsFactory)
		{
			_dataSourceSettingsFactory = dataSourceSettingsFactory;
		}

		/// <summary>
		/// Stored to runtime: lists are rebuilt as new lists, and Select picks the Create overload
		/// that matches each element type. Proxy settings are passed through as they are rather
		/// than rebuilt.
		/// </summary>
		public IApplicationSettings Create(ApplicationSettings_V1_0 applicationSettings)
		{
			return new ApplicationSettings()
			{
				SettingsVersion = applicationSettings.SettingsVersion,
				WorkbookSettings = WorkbookSettingsFactory_V1_0.Create(applicationSettings.WorkbookSettings),
				DataSources = new List<IDataSourceSettings>(applicationSettings.DataSources.Select(_dataSourceSettingsFactory.Create)),
				Features = new List<IFeatureSettings>(applicationSettings.Features.Select(FeatureSettingsFactory_V1_0.Create)),
				QuatavioTimeoutSettings = QuatavioTimeoutSettingsFactory_V1_0.Create(applicationSettings.QuatavioTimeoutSettings),
				SelectedDataSourceName = applicationSettings.SelectedDataSourceName,
				ProxySettings = applicationSettings.ProxySettings,
				HasWhatsNewNotification = applicationSettings.HasWhatsNewNotification
			};
		}

		/// <summary>
		/// Runtime to stored: proxy settings are copied into a new ProxyResolverSettings. A null
		/// data source or feature entry becomes a null entry in the new list.
		/// </summary>
		public ApplicationSettings_V1_0 Create(IApplicationSettings applicationSettings)
		{
			return new ApplicationSettings_V1_0()
			{
				SettingsVersion = applicationSettings.SettingsVersion,
				WorkbookSettings = WorkbookSettingsFactory_V1_0.Create(applicationSettings.WorkbookSettings),
				DataSources = new List<DataSourceSettings_V1_0>(applicationSettings.DataSources.Select(_dataSourceSettingsFactory.Create)),
				Features = new List<FeatureSettings_V1_0>(applicationSettings.Features.Select(FeatureSettingsFactory_V1_0.Create)),
				QuatavioTimeoutSettings = QuatavioTimeoutSettingsFactory_V1_0.Create(applicationSettings.QuatavioTimeoutSettings),
				SelectedDataSourceName = applicationSettings.SelectedDataSourceName,
				ProxySettings = ProxySettingsFactory_V1_0.Create(applicationSettings.ProxySettings),
				HasWhatsNewNotification = applicationSettings.HasWhatsNewNotification
			};
		}

		public ApplicationSettings_V1_0 GenerateDefaultSettings()
		{
			return GenerateDefaultAppSettings();
		}

		protected internal virtual ApplicationSettings_V1_0 GenerateDefaultAppSettings()
		{
			// DataSources is filled with a collection initializer, which calls Add on the list the
			// model already holds, so the model must create that list itself. Workbook properties
			// not listed here keep the model's defaults.
			var appSettings = new ApplicationSettings_V1_0
			{
				WorkbookSettings = new WorkbookSettings_V1_0
				{
					PreserveExcelFormulas = false,
					PreserveExcelFormatting = false,
					ApplyDorriliaStyling = true,
					DisplayConnectionDetails = true,
					InsertNewMembersOnRefresh = false,
				},

				DataSources =
				{
					_dataSourceSettingsFactory.GenerateDefaultDataSourceSettings(),
					_dataSourceSettingsFactory.GenerateDefaultGcpDataSourceSettings(),
					_dataSourceSettingsFactory.GenerateDefaultAwsDataSourceSettings()
				}
			};
			// The first of the three defaults, named Default, becomes the selected source. With ?.
			// the name would be null only if the list were empty.
			appSettings.SelectedDataSourceName = appSettings.DataSources.FirstOrDefault()?.Name;
			// Five features are added: DefaultProxy and ReplaceFormulaOnUpgrade start off, and
			// WriteBack, TenantLogging and Multi-Sheet start on.
			appSettings.Features.Add(new FeatureSettings_V1_0
			{
				Name = DefaultProxyFeatureName,
				IsEnabled = false
			});
			appSettings.Features.Add(new FeatureSettings_V1_0
			{
				Name = ReplaceFormulaOnUpgradeFeatureName,
				IsEnabled = false
			});
			appSettings.Features.Add(new FeatureSettings_V1_0
			{
				Name = WriteBackFeatureName,
				IsEnabled = true
			});
			appSettings.Features.Add(new FeatureSettings_V1_0
			{
				Name = TenantLoggingFeatureName,
				IsEnabled = true
			});
			appSettings.Features.Add(new FeatureSettings_V1_0
			{
				Name = MultiSheetFeatureName,
				IsEnabled = true
			});
			appSettings.HasWhatsNewNotification = true;
			return appSettings;
		}
	}
}
