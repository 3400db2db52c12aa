/*
 * Turns the optional timeout block of the application settings into TimeSpans, falling back to
 * fixed minute values when that block is absent.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;
using System;

namespace Dorrilia.Integrations.Common.Settings.Models
{
    public class AuthenticationTimeoutValueProvider : IAuthenticationTimeoutValueProvider
    {
        private readonly IApplicationSettings _applicationSettings;

        public AuthenticationTimeoutValueProvider(IApplicationSettings applicationSettings)
        {
            _applicationSettings = applicationSettings;
        }

        /// <summary>
        /// When QuatavioTimeoutSettings is null this yields TimeSpan.FromMinutes(30d), which is
        /// 00:30:00.
        /// </summary>
        public TimeSpan GetQuatavioTimeout() => 
            TimeSpan.FromMinutes(_applicationSettings.QuatavioTimeoutSettings?.QuatavioTimeoutMinutes ?? 30d);

        /// <summary>
        /// Follows the same pattern with a 20-minute fallback, so a missing block gives 00:20:00.
        /// </summary>
        public TimeSpan GetRefreshWindow() =>
            TimeSpan.FromMinutes(_applicationSettings.QuatavioTimeoutSettings?.RefreshWindowMinutes ?? 20d);        
    }
}
