/*
 * Drives an SSO login from a series of URIs. ProcessURI reads the cookies for each URI, and once
 * they begin with JSESSIONID it runs the repository authentication through
 * ThreadResolver.AsyncToSync, passing the view model's cancellation token. On success it reads the
 * user and the workspaces together, assigns User, clears cookies and reports canClose as true.
 * CancelLoginCommand cancels the token. After that, a URI that reaches authentication clears
 * cookies and returns without loading the user. Exceptions are logged and leave canClose false.
 */
using Dorrilia.Authentication.Classes;
using Dorrilia.Authentication.SSO;
using Dorrilia.Logging.AddinLogger;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.WPF.UI.Commands;
using Dorrilia.WPF.UI.ViewModels;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Dorrilia.Authentication.ViewModels
{
    public class SSOAuthViewModel : BaseViewModel
    {
        private static readonly AddinLogger Log = new AddinLogger(typeof(BasicAuthViewModel));
        private string _authServer = string.Empty;
        /// <summary>
        /// Created once and never replaced, so after a cancel HasBeenCancelled stays true for this
        /// instance.
        /// </summary>
        private CancellationTokenSource _ct;

        private IUserRepository _userRepo;
        private IWorkspaceRepository _workspaceRepo;
        private IAuthenticationSsoRepository _authRepository;
        private IDorriliaServerSettings _settings;
        private User _user;

        public event UserValueSetEvent OnUserValueSet;
        public ICommand CancelLoginCommand { get; private set; }
        public IDorriliaServerSettings Settings
        {
            get => _settings;
            private set
            {
                if (_settings == value) return;
                _settings = value;
                RaisePropertyChangedEvent("Settings");
            }
        }
        public AuthenticationToken AuthenticationToken { get; private set; }
        public User User
        {
            get => _user;
            private set
            {
                _user = value;
                // OnUserValueSet fires only for a non-null user, but the property-change
                // notification is raised in both cases.
                if (_user != null)
                {
                    OnUserValueSet?.Invoke(this);
                }
                RaisePropertyChangedEvent("User");
            }
        }

        public bool HasBeenCancelled
        {
            get
            {
                return _ct != null && _ct.IsCancellationRequested;
            }
        }

        public string Frontdoor { get; private set; } = @"http://www.bbc.co.uk";

        public SSOAuthViewModel(IAuthenticationSsoRepository authRepository, IUserRepository userRepo, IWorkspaceRepository workspaceRepo, IDorriliaServerSettings settings)
        {
            // settings is dereferenced here without a check, so a null argument throws.
            Frontdoor = settings.Frontdoor;
            _ct = new CancellationTokenSource();
            CancelLoginCommand = new RelayCommand((x) => CancelLogin(), (_) => true);
            _authRepository = authRepository;
            _userRepo = userRepo;
            _workspaceRepo = workspaceRepo;
            Settings = settings;
        }

        public void ProcessURI(Uri uri, out bool canClose)
        {
            canClose = false;
            try
            {
                string cookies = CookieHelper.GetCookieInternal(uri, false);

                if (HasUserLoggedIn(cookies))
                {
                    bool authThreadResult = false;
                    // The result is captured in the closure and read once AsyncToSync returns.
                    ThreadResolver.AsyncToSync(async () => { authThreadResult = await _authRepository.TryAuthenticate(uri, cookies, _ct.Token); });
                    canClose = authThreadResult;

                    // Checked after authentication, so a cancel during TryAuthenticate discards
                    // the result.
                    if (_ct.Token.IsCancellationRequested)
                    {
                        CookieHelper.ClearCookie();
                        return;
                    }

                    if (canClose)
                    {
                        User user = null;
                        ThreadResolver.AsyncToSync(async () =>
                        {
                            // Both reads start before either is awaited. The workspace observable
                            // is collected to a list so that WhenAll waits for it to complete,
                            // although its items are not used here. CancellationToken.None means a
                            // login cancel does not stop these reads.
                            var userTask = _userRepo.Read(CancellationToken.None);
                            var workspaceTask = _workspaceRepo.Read(CancellationToken.None).ToList().ToTask();
                            
                            await Task.WhenAll(userTask, workspaceTask);
                            user = userTask.Result;
                        });
                        User = user;
                        CookieHelper.ClearCookie();
                    }

                }
            }
            catch (Exception ex)
            {
                // Also resets canClose when authentication succeeded but the user read threw.
                canClose = false;
                Log.Error($"HandleExceptions()Exception: {ex.Message}");
            }
        }

        public void ClearCookies()
        {
            CookieHelper.ClearCookie();
        }

        private bool HasUserLoggedIn(string cookies)
        {
            // Null cookies yield false. Only a leading match counts: "JSESSIONID=abc; x=1" is
            // true, "x=1; JSESSIONID=abc" is false.
            return cookies?.StartsWith("JSESSIONID") ?? false;
        }

        private void CancelLogin()
        {
            if (_ct == null) return;
            _ct.Cancel();
        }
    }
}
