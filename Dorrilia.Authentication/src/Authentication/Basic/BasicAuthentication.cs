/*
 * Shows a modal login dialog bound to a new BasicAuthViewModel and keeps the User the view model
 * holds once the dialog closes. Logout only clears that User. SessionExpired builds a REST client
 * for the settings' auth server and attaches a handler to the shared AuthenticationRefresher's
 * AuthenticationExpired event; when that event fires, the handler disposes a subscription set and
 * logs out. SessionExpired itself always returns false.
 */
using System.Windows;
using Dorrilia.Authentication.Interfaces;
using Dorrilia.Plugins.Data.Quatavio.Serialisation;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.WPF.UI.Views;
using Dorrilia.Authentication.ViewModels;
using RestSharp;
using System.Reactive.Subjects;
using System.Reactive.Disposables;
using Dorrilia.Plugins.Business;
using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.Authentication.Basic
{
    public class BasicAuthentication : IAuthenticator
    {
        #region PRIVATE MEMBERS
        private readonly IUserRepository _userRepo;
        private readonly IWorkspaceRepository _workspaceRepo;
        private readonly IAuthenticationBasicRepository _authRepository;
        private readonly AuthenticationRefresher _authRefresher;
        private int _timeoutQUATAVIO = 20;
        private int _timeoutWindow = 30;
        #endregion PRIVATE MEMBERS

        #region PUBLIC MEMBERS
        public User User { get; private set; }
        #endregion

        #region CONSTRUCTORS
        public BasicAuthentication(IAuthenticationBasicRepository authRepository,
            IUserRepository userRepo, IWorkspaceRepository workspaceRepo, 
            AuthenticationRefresher authRefresher,
            int TimeoutQUATAVIO = 20, int TimeoutWindow = 30)
        {
            _authRepository = authRepository;
            _userRepo = userRepo;
            _workspaceRepo = workspaceRepo;
            _authRefresher = authRefresher;
            _timeoutQUATAVIO = TimeoutQUATAVIO;
            _timeoutWindow = TimeoutWindow;
        }
        #endregion CONSTRUCTORS

        #region IAuthenticator IMPLEMENTATION
        /// <summary>
        /// Blocks in ShowDialog until the window closes. Only a dialog result of true copies
        /// vm.User into User. A false or null result sets User to null, so cancelling a second
        /// login also drops a user who was already signed in.
        /// </summary>
        public bool Authenticate(DorriliaWindow view, IDataSourceSettingsViewModel settings)
        {
            var vm = new BasicAuthViewModel(_authRepository, _userRepo, _workspaceRepo, settings.PasswordResetUrl, settings.AuthServer, settings.AuthServer);
            view.DataContext = vm;

            // ShowDialog returns bool?, and closing the window without setting DialogResult yields
            // false, which takes the failure branch.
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
        /// The returned value is always false; the real effect is the handler registration. Each
        /// call adds one more handler to the same refresher, so after two calls a single expiry
        /// runs Logout twice.
        /// </summary>
        public bool SessionExpired(IDataSourceSettings settings)
        {
            var c = new RestClient(settings.AuthServer);
            c.AddHandler("application/json", NewtonsoftJsonSerializer.Instance);

            var requestSubscriptions = new CompositeDisposable();
            var requestSender = new Subject<IRestRequest>();

            _authRefresher.AuthenticationExpired += () => {
                // Disposing the composite first ends any request subscriptions gathered into it
                // before User is cleared.
                requestSubscriptions.Dispose();
                Logout();
            };
            return false; 
        }
        #endregion IAuthenticator IMPLEMENTATION
    }
}
