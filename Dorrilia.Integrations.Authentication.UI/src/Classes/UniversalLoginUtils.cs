/*
 * Picks which query parameter names the client to the login service: the client name when it is
 * set and non-empty, otherwise the client id.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.Integrations.Authentication.UI.Classes
{
    static class UniversalLoginUtils 
    {
        public static (string, string) GetClientParameter(IEnvironmentSettings environment)
        {
            return !string.IsNullOrEmpty(environment.AuthClientName)
                ? ("client_name", environment.AuthClientName)
                : ("client_id", environment.AuthClientId);
        }
    }
}
