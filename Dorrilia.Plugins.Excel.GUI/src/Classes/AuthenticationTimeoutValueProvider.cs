/*
 * Turns the minute counts in application settings into TimeSpan values for the authentication
 * timeout and its refresh window. Each call reads the settings again, so a changed minute value
 * shows up on the next call.
 */
using System;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Settings;
using JetBrains.Annotations;

namespace Dorrilia.Plugins.Excel.GUI.Classes
{
    [UsedImplicitly]
    public class AuthenticationTimeoutValueProvider : IAuthenticationTimeoutValueProvider
    {

        private readonly ApplicationSettings _applicationSettings;

        public AuthenticationTimeoutValueProvider(ApplicationSettings applicationSettings)
        {
            _applicationSettings = applicationSettings;
        }

        public TimeSpan GetQuatavioTimeout() => TimeSpan.FromMinutes(_applicationSettings.QuatavioTimeoutMinutes);

        public TimeSpan GetRefreshWindow() => TimeSpan.FromMinutes(_applicationSettings.RefreshWindowMinutes);
    }
}
