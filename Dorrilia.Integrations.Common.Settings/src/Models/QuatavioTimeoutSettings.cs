/*
 * Minute values behind AuthenticationTimeoutValueProvider, which converts each one with
 * TimeSpan.FromMinutes.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.Integrations.Common.Settings.Models
{
    internal class QuatavioTimeoutSettings : IQuatavioTimeoutSettings
    {
        public double QuatavioTimeoutMinutes { get; set; }
        public double RefreshWindowMinutes { get; set; }
    }
}
