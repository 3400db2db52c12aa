using System;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.Authentication.Classes;
using Dorrilia.Authentication.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Excel.GUI.Enumerations;
using Dorrilia.Plugins.Excel.GUI.Settings;
using Dorrilia.Authentication.SSO;
using Dorrilia.Plugins.Logging.LoggingProxy;
using ReactiveUI;
using System.Windows.Input;
using Dorrilia.WPF.UI.Commands;

namespace Dorrilia.Authentication.ViewModels {
	public class SsoAuthViewModel : ViewModelBase, IUserLoginViewModel {

		#region Public Fields

		/// <summary>
		/// Event triggered once the User value is set.
		/// </summary>
		public event UserValueSetEvent OnUserValueSet;

		/// <summary>
		/// Command that cancels the user login process.
		/// </summary>
		public ICommand CancelLoginCommand { get; private set; }

		#endregion


		#region Private Fields

		private readonly ILoggingProxy _log;
		private string _authServer = string.Empty;
		private CancellationTokenSource _ct;
		private IUserRepository _userRepo;
		private IWorkspaceRepository _workspaceRepo;
		private IAuthenticationSsoRepository _authRepository;
		private IDataSourceSettings _settings;
		private User _user;

		private string _frontDoor;
		private EmbeddedWebBrowser _embeddedWebBrowser;

		#endregion


		#region Public Properties

		/// <summary>
		/// The Front Door URL used to authenticate the user.
		/// </summary>
		public string FrontDoor {
			get {
				return _frontDoor;
			}
			set {
				this.RaiseAndSetIfChanged(ref _frontDoor, value);
			}
		}

		/// <summary>
		/// The current data source settings
		/// </summary>
		public IDataSourceSettings Settings {
			get {
				return _settings;
			}
			set {
				this.RaiseAndSetIfChanged(ref _settings, value);
			}
		}

		/// <summary>
		/// The user's current authentication token.
		/// </summary>
		public IAuthenticationToken AuthenticationToken { get; private set; }

		/// <summary>
		/// The user logged into Dorrilia
		/// </summary>
		public User User {
			get {
				return _user;
			}
			set {
				this.RaiseAndSetIfChanged(ref _user, value);
			}
		}

		/// <summary>
		/// Whether the user has cancelled the process or not.
		/// </summary>
		public bool HasBeenCancelled {
			get {
				return _ct != null && _ct.IsCancellationRequested;
			}
		}

		/// <summary>
		/// The embedded web browser used for the login page.
		/// </summary>
		public EmbeddedWebBrowser EmbeddedWebBrowser {
			get {
				return _embeddedWebBrowser;
			}
			set {
				this.RaiseAndSetIfChanged(ref _embeddedWebBrowser, value);
			}
		}

		#endregion

		#region Constructor

		public SsoAuthViewModel(IAuthenticationSsoRepository authRepository, IUserRepository userRepo,
			IWorkspaceRepository workspaceRepo, IDataSourceSettings connectionSettings) {

			_log = new Dorrilia.Plugins.PPTX.Modules.LoggingFactory<SsoAuthViewModel>().Create();
			// One token source lives for the whole view model, so after a cancel every later call
			// to ProcessUri returns early without signing in.
			_ct = new CancellationTokenSource();
			_authRepository = authRepository;
			_userRepo = userRepo;
			_workspaceRepo = workspaceRepo;
			// Windows versions below 10 get the Internet Explorer control; 10 and above get
			// Chromium.
			EmbeddedWebBrowser = System.Environment.OSVersion.Version.Major < 10 ? EmbeddedWebBrowser.InternetExplorer : EmbeddedWebBrowser.EdgeChromium;
			_log.Info($"{nameof(SsoAuthViewModel)} {nameof(EmbeddedWebBrowser)} = {EmbeddedWebBrowser}");

			FrontDoor = DataSourceSettingsViewModel.BuildFrontDoor(connectionSettings.IsSso, connectionSettings.AuthServer, connectionSettings.AuthSsoServer);

			_log.Info($"{nameof(SsoAuthViewModel)} {nameof(FrontDoor)} = {FrontDoor}");
			
			CancelLoginCommand = new RelayCommand((x) => CancelLogin(), (_) => true);

			Settings = connectionSettings;

		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Called for each navigated URI; canClose becomes true only when the service accepts the
		/// session cookies, and is left false on any exception.
		/// </summary>
		public void ProcessUri(Uri uri, out bool canClose) {
			canClose = false;
			try {
				string cookies = CookieHelper.GetCookieInternal(uri, false);
				if (HasUserLoggedIn(cookies)) {
					bool authThreadResult = false;
					// Blocks the calling thread until authentication completes, so
					// authThreadResult is set before it is read.
					ThreadResolver.AsyncToSync(async () => {
						authThreadResult = await _authRepository.TryAuthenticate(uri, cookies, _ct.Token);
					});
					canClose = authThreadResult;
					if (_ct.Token.IsCancellationRequested) {
						// Clearing the cookies on cancel stops the same session from being reused
						// on the next navigation.
						CookieHelper.ClearCookie();
						return;
					}
					if (canClose) {
						User user = null;

						ThreadResolver.AsyncToSync(async () => {
							var userTask = _userRepo.Read(CancellationToken.None);
							var workspaceTask = _workspaceRepo.Read(CancellationToken.None).ToList().ToTask();
							await Task.WhenAll(userTask, workspaceTask);

							// Result does not block here because WhenAll has already completed
							// both tasks.
							user = userTask.Result;
						});

						User = user;
						CookieHelper.ClearCookie();
					}
				}
			}
			catch (Exception ex) {
				canClose = false;
				_log.Error((object)$"HandleExceptions()Exception: {ex.Message}");
			}
		}

		/// <summary>
		/// Try to initialise the user token
		/// </summary>
		/// <param name="content">The response message</param>
		public async Task<bool> TryInitialiseTokenFromResponseAsync(string content) {
			// Workspaces are read only to load them; the list is discarded.
			if (_authRepository.TryInitialiseTokenFromResponse(content)) {
				// Retrieve the user list to get the user info.
				User = await _userRepo.Read(CancellationToken.None);

				// Get workspace data.
				await _workspaceRepo.Read(CancellationToken.None).ToList().ToTask();

				return true;
			}
			return false;

		}

		/// <summary>
		/// Clear any authentication cookies
		/// </summary>
		public void ClearCookies() {
			CookieHelper.ClearCookie();
		}

		#endregion

		#region Private Methods

		private bool HasUserLoggedIn(string cookies) {
			// A session counts as signed in only when the cookie string begins with JSESSIONID;
			// null cookies count as not signed in.
			return cookies?.StartsWith("JSESSIONID") ?? false;
		}

		/// <summary>
		/// Cancel the login process.
		/// </summary>
		private void CancelLogin() {
			if (_ct == null) return;
			_ct.Cancel();
		}

		#endregion
	}
}
