using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Dorrilia.Extensions.ProxyResolver.Settings;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.Settings.Models.V1_0;

namespace Dorrilia.Integrations.Common.Settings.Models.Legacy
{
    /// <summary>
    /// Root of the older settings format. Lists and sub-settings start non-null so a missing
    /// section reads as empty; QuatavioTimeoutSettings and ProxySettings stay null when absent.
    /// </summary>
    [System.Obsolete("Do not use apart from in serializer")]
    public class ApplicationSettings_Legacy
    {
        public virtual List<DataSourceSettings_Legacy> DataSources { get; set; } =
            new List<DataSourceSettings_Legacy>();

        public List<FeatureSettings_Legacy> Features { get; set; } = new List<FeatureSettings_Legacy>();
        public UpdateDelaySettings_Legacy UpdateDelay { get; set; } = new UpdateDelaySettings_Legacy();
        public WorkbookSettings_Legacy WorkbookSettings { get; set; } = new WorkbookSettings_Legacy();
        /// <summary>
        /// Not initialised here, so callers must allow for null when the older file has no timeout
        /// section.
        /// </summary>
        public QuatavioTimeoutSettings_Legacy QuatavioTimeoutSettings { get; set; }
        public string SelectedDataSourceName { get; set; }
        public ProxyResolverSettings ProxySettings { get; set; }
    }
}
