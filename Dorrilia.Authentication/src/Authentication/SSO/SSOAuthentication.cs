/*
 * Shows a modal single sign-on dialog bound to an SsoAuthViewModel, which is built from the
 * repositories and the server settings. If the dialog returns true, the User the view model holds
 * is kept. Logout clears that User, and SessionExpired always reports false.
 */
using System.Windows;
using Dorrilia.Authentication.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.WPF.UI.Views;
using Dorrilia.Authentication.ViewModels;
using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.Authentication.SSO
{
    public class SSOAuthentication : IAuthenticator
    {
        #region PRIVATE MEMBERS
        private readonly IUserRepository _userRepo;
        private readonly IWorkspaceRepository _workspaceRepo;
        private readonly IAuthenticationSsoRepository _authRepository;
        private int _timeoutQUATAVIO = 20;
        private int _timeoutWindow = 30;
        #endregion PRIVATE MEMBERS
        #region PUBLIC MEMBERS
        public User User { get; private set; }
        #endregion PUBLIC MEMBERS

        public SSOAuthentication(IAuthenticationSsoRepository authRepository,
            IUserRepository userRepo, IWorkspaceRepository workspaceRepo,
            int TimeoutQUATAVIO = 20, int TimeoutWindow = 30)
        {
            _authRepository = authRepository;
            _userRepo = userRepo;
            _workspaceRepo = workspaceRepo;
            _timeoutQUATAVIO = TimeoutQUATAVIO;
            _timeoutWindow = TimeoutWindow;
        }

        #region IAuthenticator IMPLEMENTATION
        /// <summary>
        /// The window must be made visible before ShowDialog is called. Only a true dialog result
        /// sets User; false or null clears it and returns false.
        /// </summary>
        public bool Authenticate(DorriliaWindow view, IDataSourceSettingsViewModel serverSettings)
        {
            var vm = new SsoAuthViewModel(_authRepository, _userRepo, _workspaceRepo, serverSettings);
            view.DataContext = vm;

            view.Visibility = Visibility.Visible;
            bool? result = view.ShowDialog();
            if (!result.HasValue || !result.Value)
            {
                User = null;
                return false;
            }

            User = vm.User;

            return true;
        }
        public void Logout()
        {
            User = null;
        }
        /// <summary>
        /// Returns false for any settings, so callers never see an SSO session as expired.
        /// </summary>
        public bool SessionExpired(IDataSourceSettings settings)
        {
            return false;
        }
        #endregion IAuthenticator IMPLEMENTATION
    }
}
