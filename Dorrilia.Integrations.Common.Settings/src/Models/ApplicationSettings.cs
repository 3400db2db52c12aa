/*
 * Holds the in-memory settings that the repository loads, edits and writes as one unit.
 * ApplicationSettingsRepository persists only instances of this concrete class, so settings
 * carried by any other IApplicationSettings type are never saved.
 */
using System.Collections.Generic;
using Dorrilia.Extensions.ProxyResolver.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using System;

namespace Dorrilia.Integrations.Common.Settings.Models
{
    internal class ApplicationSettings : IApplicationSettings
    {
        public Version SettingsVersion { get; set; }
        public IWorkbookSettings WorkbookSettings { get; set; }
        public List<IDataSourceSettings> DataSources { get; set; }
        public bool UseUniversalLogin { get; set; }
        public List<IEnvironmentSettings> Environments { get; set; }
        public string SelectedUniversalLoginEnvironment { get; set; }
        public List<IFeatureSettings> Features { get; set; }
        public IQuatavioTimeoutSettings QuatavioTimeoutSettings { get; set; } 
        /// <summary>
        /// Stores the chosen data source by name, not by reference. SaveDataSourceSettings writes
        /// it.
        /// </summary>
        public string SelectedDataSourceName { get; set; }
        public IProxyResolverSettings ProxySettings { get; set; }
        public bool HasWhatsNewNotification { get; set; }
    }
}
