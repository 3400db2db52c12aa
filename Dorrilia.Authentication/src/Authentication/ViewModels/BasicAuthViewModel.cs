using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorrilia.Authentication.Basic;
using Dorrilia.Authentication.Interfaces;
using Dorrilia.Integrations.Common.Settings.Interfaces;
using Dorrilia.CoreLib;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.WPF.UI.Commands;
using Dorrilia.WPF.UI.ViewModels;
using ReactiveUI;
using Mouse = System.Windows.Input.Mouse;

namespace Dorrilia.Authentication.ViewModels {
	/// <summary>
	/// ViewModel to support user basic authentication
	/// </summary>
	public class BasicAuthViewModel : BaseViewModel, IUserLoginViewModel {
		private CancellationTokenSource _ct;
		private IUserRepository _userRepo;
		private IWorkspaceRepository _workspaceRepo;
		private IAuthenticationBasicRepository _authRepository;
		private Dorrilia.Plugins.Business.Interfaces.IWorkspaceAccessProvider _workspaceAccessProvider;
		private bool _hasFailedLoginAttempt;
		private User _user;
		private bool _isBusy;

		/// <summary>
		/// The command that triggers an attempt to login to Dorrilia.
		/// </summary>
		public ICommand AttemptLoginCommand { get; private set; }

		/// <summary>
		/// The command that cancels the login process.
		/// </summary>
		public ICommand CancelLoginCommand { get; private set; }

		/// <summary>
		/// Event triggered once the User value is set.
		/// </summary>
		public event UserValueSetEvent OnUserValueSet;

		#region Private Fields

		private string _username = string.Empty;
		private string _password = string.Empty;
		private string _passwordResetUrl = string.Empty;
		private string _baseURL = string.Empty;
		private string _serverName = string.Empty;

		private static ILoggingProxy _log = new Dorrilia.Plugins.PPTX.Modules.LoggingFactory<BasicAuthViewModel>().Create();

		#endregion

		#region Public Fields

		/// <summary>
		/// Username of the user currently logged into Dorrilia.
		/// </summary>
		public string Username { get; set; }

		/// <summary>
		/// Password of the user currently logged into Dorrilia.
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// Shows whether the last attempt to login to Dorrilia failed or not.
		/// </summary>
		public bool HasFailedLoginAttempt {
			get {
				return _hasFailedLoginAttempt;
			}
			private set {
				// Skips the change notification when the value is unchanged, so bindings only
				// refresh on a real transition.
				if (_hasFailedLoginAttempt == value) return;
				_hasFailedLoginAttempt = value;
				RaisePropertyChangedEvent(nameof(HasFailedLoginAttempt));
			}
		}

		public bool IsBusy {
			get {
				return _isBusy;
			}
			private set {
				_isBusy = value;
				RaisePropertyChangedEvent(nameof(IsBusy));
			}
		}

		/// <summary>
		/// Launch the url to reset the password
		/// </summary>
		public void LaunchResetPassword() {
			// An empty or null reset URL falls back to a fixed address; the configured value is
			// used as a format string with the base URL as its first argument.
			if (String.IsNullOrEmpty(_passwordResetUrl)) _passwordResetUrl = @"www.dorrilia.com";

			Process.Start(new ProcessStartInfo(String.Format(_passwordResetUrl, _baseURL)));
		}

		/// <summary>
		/// The User's current authentication token.
		/// </summary>
		public IAuthenticationToken AuthenticationToken { get; private set; }

		/// <summary>
		/// The User logged into Dorrilia
		/// </summary>
		public User User {
			get {
				return _user;
			}
			private set {
				// OnUserValueSet fires only for a non-null user, so clearing the user after a
				// cancel or failure never signals a sign-in.
				_user = value;
				if (_user != null) {
					OnUserValueSet?.Invoke(this);
				}
				RaisePropertyChangedEvent(nameof(User));
			}
		}

		#endregion #region Public Fields

		/// <summary>
		/// Default constructor for basic authentication user logins
		/// </summary>
		public BasicAuthViewModel() : base() {
		}

		/// <summary>
		/// Constructor for basic authentication user logins
		/// </summary>
		public BasicAuthViewModel(IAuthenticationBasicRepository authRepository, IUserRepository userRepo, IWorkspaceRepository workspaceRepo,
			String passwordResetUrl, String baseURL, String serverName) : this() {
			_authRepository = authRepository;
			_userRepo = userRepo;
			_workspaceRepo = workspaceRepo;
			HasFailedLoginAttempt = false;
			_passwordResetUrl = passwordResetUrl;
			_baseURL = baseURL;
			_serverName = serverName;

			// The command stays disabled until a username and password are both entered and the
			// user repository is present.
			AttemptLoginCommand = new RelayCommand(async (x) => await AttemptLogin(), CanExecute_AttemptLogin);
			CancelLoginCommand = new RelayCommand((x) => CancelLogin(), (_) => true);

			// The credential key includes the server name, so each server keeps its own saved
			// username; the same key is written after a successful sign-in.
			Credential credential = CredentialManager.ReadCredential($"DorriliaExcelAddIn-{_serverName}");
			Username = credential?.UserName;
		}
		
		/// <summary>
		/// Constructor from a data source (the Excel add-in's login): reset URL and server from its settings, as BasicAuthentication does;
		/// the signed-in user's workspaces go to the access provider. The other arguments are not needed by basic login.
		/// </summary>
		public BasicAuthViewModel(IAuthenticationBasicRepository authRepository, IUserRepository userRepo, IWorkspaceRepository workspaceRepo,
			IDataSourceSettings dataSource, object limitsValueProvider, IApplicationSettingsRepository applicationSettingsRepository,
			IDataSourceHelper dataSourceHelper, Dorrilia.Plugins.Business.Interfaces.IWorkspaceAccessProvider workspaceAccessProvider)
			: this(authRepository, userRepo, workspaceRepo, dataSource.PasswordResetUrl, dataSource.AuthServer, dataSource.AuthServer) {
			_workspaceAccessProvider = workspaceAccessProvider;
		}

		/// <summary>
		/// Set when the user chose single sign-on instead; the caller then retries the login with SSO.
		/// </summary>
		public bool LogInViaSSO { get; set; }

		#region Private Methods

		/// <summary>
		/// Attempt to authenticate the user and log them in.
		/// </summary>
		private async Task AttemptLogin() {
			// The default constructor leaves the repositories null, so a view model built that way
			// silently does nothing here.
			if (_userRepo == null) return;

			Task<User> userTask;
			Task<System.Collections.Generic.IList<Workspace>> workspaceTask;

			try {
				Mouse.OverrideCursor = Cursors.Wait;
				IsBusy = true;
				// A fresh token source per attempt means a cancel only affects the attempt in
				// progress, and a new attempt is not blocked by an earlier cancel.
				_ct = new CancellationTokenSource();

				// TLS 1.2 is added to the process-wide protocol set rather than replacing it, so
				// protocols enabled elsewhere stay on.
				if (!ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Tls12)) {
					ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
					_log.Info("Set Security Protocols while performing network connectivity test");
				}

				var authenticationSuceeded = await _authRepository.TryAuthenticate(Username, Password, _ct.Token);

				// A cancel is reported as neither a sign-in nor a failure, so no error is shown to
				// the user.
				if (_ct.IsCancellationRequested) {
					User = null;
					HasFailedLoginAttempt = false;
					return;
				}

				if (!authenticationSuceeded) {
					User = null;
					HasFailedLoginAttempt = true;
				} else {
					// Profile and workspaces load with CancellationToken.None, so a cancel during
					// this step is only honoured after both finish.
					userTask = _userRepo.Read(CancellationToken.None);
					workspaceTask = _workspaceRepo.Read(CancellationToken.None).ToList().ToTask();
					await Task.WhenAll(userTask, workspaceTask);
					var user = await userTask;
					if (_ct.IsCancellationRequested) {
						User = null;
						HasFailedLoginAttempt = false;
						return;
					}

					_workspaceAccessProvider?.SetWorkspaces(workspaceTask.Result?.ToArray());
					User = user;
					HasFailedLoginAttempt = false;

					// Credentials are saved only after the profile loads and no cancel has
					// arrived.
					CredentialManager.WriteCredential($"DorriliaExcelAddIn-{_serverName}", Username, Password);
				}
			} catch (AggregateException e) {
				HasFailedLoginAttempt = true;
				_log.Error(
					$"LoginViewModel {nameof(AttemptLogin)}().{nameof(AggregateException)}",
					e);
				// Aggregate failures are flattened and rethrown to the command's caller; every
				// other exception is logged and swallowed.
				throw e.ToFlattened();
			} catch (WebException e) {
				HasFailedLoginAttempt = true;
				_log.Error(
					$"LoginViewModel {nameof(AttemptLogin)}().{nameof(WebException)}",
					e);
			} catch (TaskCanceledException) {
				HasFailedLoginAttempt = true;
				_log.Error((object)$"LoginViewModel {nameof(AttemptLogin)}() - Login cancelled by user");
			} catch (Exception e) {
				HasFailedLoginAttempt = true;
				_log.Error(
					$"LoginViewModel {nameof(AttemptLogin)}().{nameof(Exception)}",
					e);

			} finally {
				// Always restores the cursor and busy flag, including on return after a cancel and
				// on rethrow.
				IsBusy = false;
				Mouse.OverrideCursor = Cursors.Arrow;
			}
		}

		/// <summary>
		/// Cancel the login process.
		/// </summary>
		private void CancelLogin() {
			// Before the first attempt there is no token source, so a cancel does nothing.
			if (_ct == null) return;
			_ct.Cancel();
		}

		private bool CanExecute_AttemptLogin(object obj) {
			if (_userRepo == null || string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password)) {
				return false;
			}
			return true;
		}

		#endregion
	}
}
