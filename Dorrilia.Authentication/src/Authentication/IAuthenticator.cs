/*
 * Contract to sign a user in from a window and server settings, sign out, expose the signed-in
 * user and test whether a session has expired.
 */
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.WPF.UI.Views;

namespace Dorrilia.Authentication
{
    public interface IAuthenticator
    {
        bool Authenticate(DorriliaWindow view, Interfaces.IDataSourceSettingsViewModel serverSettings);
        void Logout();
        User User { get; }
        bool SessionExpired(IDataSourceSettings settings);
    }
}
