/*
 * A named on/off flag. AddOrUpdateFeatureSettings matches entries by Name and overwrites
 * IsEnabled.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Models
{
    public class FeatureSettings : IFeatureSettings
    {
        public string Name { get; set; }
        public bool IsEnabled { get; set; }
    }
}
