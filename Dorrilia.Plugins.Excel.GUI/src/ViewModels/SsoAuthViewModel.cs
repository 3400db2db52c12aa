/*
 * Drives a single sign-on login shown in an embedded browser. ProcessUri takes a page address and
 * reads its cookies. Once a session cookie is present, it authenticates through the SSO
 * repository, loads the user and workspaces, and passes the workspaces to the access provider.
 * TryInitialiseTokenFromResponseAsync does the same starting from a token response body. One token
 * source, made in the constructor, is shared by authentication and the cancel command, so a cancel
 * ends the login for the rest of this view model's life.
 */
using Dorrilia.Authentication.Classes;
using Dorrilia.Authentication.Interfaces;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorrilia.Core.WPF.UI.Commands;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Integrations.Common.UI.ViewModels.BaseClasses;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings;
using Dorrilia.Plugins.Excel.GUI.Enumerations;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using ReactiveUI;

namespace Dorrilia.Plugins.Excel.GUI.ViewModels {
    public class SsoAuthViewModel : ViewModelBase, IUserLoginViewModel {
        #region --- Properties ---

        // --- Private Fields ---
        private readonly ILoggingProxy _log;
        /// <summary>
        /// This source is never replaced. After CancelLoginCommand runs, HasBeenCancelled stays
        /// true and every later authentication call gets a cancelled token.
        /// </summary>
        private CancellationTokenSource _ct;

        private readonly IUserRepository _userRepo;
        private readonly IWorkspaceRepository _workspaceRepo;
        private readonly IWorkspaceAccessProvider _workspaceAccessProvider;

        private readonly IAuthenticationSsoRepository _authRepository;
        private User _user;
        private Workspace[] _workspaces;
        private string _frontDoor;

        // --- Public Properties ---
        public ICommand CancelLoginCommand { get; private set; }
        public string FrontDoor {
            get => _frontDoor;
            set => this.RaiseAndSetIfChanged(ref _frontDoor, value);
        }
        public IAuthenticationToken AuthenticationToken { get; private set; }

        public User User {
            get => _user;
            set => this.RaiseAndSetIfChanged(ref _user, value);
        }

        // The browser control of the login page (as Dorrilia.Authentication's twin): Internet Explorer below Windows 10, else Chromium.
        public EmbeddedWebBrowser EmbeddedWebBrowser { get; } =
            System.Environment.OSVersion.Version.Major < 10 ? EmbeddedWebBrowser.InternetExplorer : EmbeddedWebBrowser.EdgeChromium;

        public bool HasBeenCancelled
        {
            get { return null != _ct && _ct.IsCancellationRequested; }
        }
        #endregion
        #region --- Init ---

        public SsoAuthViewModel(IAuthenticationSsoRepository authRepository,
            IUserRepository userRepo,
            IWorkspaceRepository workspaceRepo,
            IDataSourceSettings connectionSettings,
            ILoggingFactory<SsoAuthViewModel> loggingFactory,
            IWorkspaceAccessProvider workspaceAccessProvider)
        {
            _log = loggingFactory.Create();
            _ct = new CancellationTokenSource();
            _authRepository = authRepository;
            _userRepo = userRepo;
            _workspaceRepo = workspaceRepo;
            _workspaceAccessProvider = workspaceAccessProvider;

            // The login page address is built from the data source settings and logged at info
            // level.
            FrontDoor = DataSourceSettingsViewModel.BuildFrontDoor(connectionSettings.IsSso, connectionSettings.AuthServer, connectionSettings.AuthSsoServer);
            _log.Info($"SsoAuthViewModel FrontDoor = {FrontDoor}", false);

            CancelLoginCommand = new RelayCommand(x => { CancelLogin(); }, _ => true);
        }

        #endregion

        #region --- Public Methods ---

        public void ProcessUri(Uri uri, out bool canClose)
        {
            // Starts false, so every early exit, including an exception, reports that the login
            // has not finished.
            canClose = false;

            try {
                var cookies = CookieHelper.GetCookieInternal(uri, false);

                // Unless the cookie string starts with JSESSIONID, the method returns with
                // canClose still false.
                if (HasUserLoggedIn(cookies)) {
                    var authThreadResult = false;

                    // Blocks until TryAuthenticate finishes, so its result is known before
                    // canClose is set.
                    ThreadResolver.AsyncToSync(async () => {
                        authThreadResult = _authRepository.TryAuthenticate(uri, cookies, _ct.Token).Result;
                    });


                    canClose = authThreadResult;

                    // A cancel clears the cookies and skips loading the user, even when
                    // authentication reported success; canClose keeps that result.
                    if (_ct.Token.IsCancellationRequested) {
                        CookieHelper.ClearCookie();
                        return;
                    }

                    if (canClose) {
                        User user = null;
                        Workspace[] workspaces = null;
                        ThreadResolver.AsyncToSync(async () => {
                            // The user and workspace reads run side by side, and the workspace
                            // stream is gathered into one list before its task completes.
                            var userTask = _userRepo.Read(CancellationToken.None);
                            var workspaceTask = _workspaceRepo.Read(CancellationToken.None).ToList().ToTask();
                            await Task.WhenAll(userTask, workspaceTask);

                            user = await userTask;
                            // A null list gives null workspaces, which are still passed to
                            // SetWorkspaces.
                            workspaces = workspaceTask.Result?.ToArray();
                        });
                        User = user;
                        _workspaceAccessProvider.SetWorkspaces(workspaces);
                        // Cookies are cleared only after success or cancel; a failed
                        // authentication leaves them in place for the next page.
                        CookieHelper.ClearCookie();
                    }
                }
            } catch (Exception e) {
                // Every failure, including a failed cookie read or repository call, is logged and
                // swallowed, leaving canClose false.
                canClose = false;
                _log.Error("HandleExceptions()Exception: " + e.Message);
            }
        }

        public async Task<bool> TryInitialiseTokenFromResponseAsync(string content)
        {
            content = CleanJsonString(content);

            // When this returns false, nothing else runs and the user and workspaces stay as they
            // were.
            if (_authRepository.TryInitialiseTokenFromResponse(content)) {
                var userTask = _userRepo.Read(CancellationToken.None);
                var workspaceTask = _workspaceRepo.Read(CancellationToken.None).ToList().ToTask();
                await Task.WhenAll(userTask, workspaceTask);

                var user = userTask.Result;
                var workspaces = workspaceTask.Result?.ToArray();

                User = user;
                _workspaceAccessProvider.SetWorkspaces(workspaces);
                return true;
            }
            return false;
        }

        private string CleanJsonString(string content)
        {
            // Every leading and trailing quote is trimmed. For example, a body of "{"a":1}"
            // wrapped in quotes becomes {"a":1}, while quotes inside the object stay.
            if (content.StartsWith("\"{")) {
                return content.TrimStart('"').TrimEnd('"');
            }
            return content;
        }

        public void ClearCookies()
        {
            CookieHelper.ClearCookie();
        }

        #endregion

        #region --- private methods ---

        private bool HasUserLoggedIn(string cookies)
        {
            // A null cookie string counts as not logged in.
            return cookies?.StartsWith("JSESSIONID") ?? false;
        }

        private void CancelLogin()
        {
            // Cancels the shared source, which makes HasBeenCancelled true and cancels any
            // authentication waiting on its token.
            _ct?.Cancel();
        }

        #endregion
    }
}
