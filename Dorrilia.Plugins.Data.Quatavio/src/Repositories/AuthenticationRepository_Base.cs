/*
 * Exchanges and checks authentication tokens over REST and hands each newly issued token to
 * subscribers. RefreshAuthentication posts the current token to the refresh endpoint through
 * RefreshClient. On success it pushes the returned token into a one-item replay subject exposed as
 * TokenStream, and TokenObserver lets other code feed tokens into that same subject.
 * ValidateAuthentication sends a token to the validate endpoint and returns the user it belongs
 * to. Both methods treat a completed 401 as a rejected token rather than an error.
 */
namespace Dorrilia.Plugins.Data.Quatavio.Repositories {
	using System;
	using System.Linq;
	using System.Net;
	using System.Reactive.Subjects;
	using System.Threading;
	using System.Threading.Tasks;

	using Dorrilia.Plugins.Data.Models;

	using Newtonsoft.Json;

	using RestSharp;
	using ResponseStatus = RestSharp.ResponseStatus;

	public abstract class AuthenticationRepository_Base {
		internal const string AuthenticationRefreshRelativeUrl = "token/refresh";
		internal const string AuthenticationValidateRelativeUrl = "token/validate";

		/// <summary>
		/// Buffers only the most recent token, so a subscriber that arrives after a refresh still
		/// receives that token at once.
		/// </summary>
		private readonly ReplaySubject<AuthenticationToken> TokenSubject;

		/// <summary>
		/// The parameterless and logger-only constructors leave this null, so a derived class must
		/// assign it before either request method runs.
		/// </summary>
		protected IRestClient RefreshClient;

		public AuthenticationRepository_Base(IRestClient refreshClient) : this() {
			if (refreshClient == null) throw new ArgumentNullException(nameof(refreshClient));
			RefreshClient = refreshClient;
		}

		public AuthenticationRepository_Base() {
			TokenSubject = new ReplaySubject<AuthenticationToken>(1);
		}

		public AuthenticationRepository_Base(IRestClient refreshClient, Action<string> traceLogger) : this(refreshClient) {
			// A null logger keeps the no-op default instead of replacing it.
			TraceLogger = traceLogger ?? TraceLogger;
		}

		protected AuthenticationRepository_Base(Action<string> traceLogger) : this() {
			TraceLogger = traceLogger ?? TraceLogger;
		}

		/// <summary>
		/// Receives one line per traced request or response; ignores them by default.
		/// </summary>
		protected Action<string> TraceLogger { get; } = _ => { };

		/// <summary>
		/// Method, address and parameter names of a request; values are left out as they may hold secrets.
		/// </summary>
		protected string BuildLog(IRestRequest request) =>
			$"Request {request.Method} {request.Resource} [{string.Join(", ", request.Parameters.Select(p => $"{p.Type}:{p.Name}"))}]";

		/// <summary>
		/// Logs both the numeric HTTP code and the transport status, which differ when the exchange
		/// did not complete.
		/// </summary>
		protected string BuildLog(IRestResponse response) =>
			$"Response {response.ResponseUri} {(int)response.StatusCode} {response.ResponseStatus} {response.ErrorMessage}";

		public IObservable<AuthenticationToken> TokenStream => TokenSubject;

		public IObserver<AuthenticationToken> TokenObserver => TokenSubject;

		public async Task<bool> RefreshAuthentication(AuthenticationToken token, CancellationToken cancellationToken = default) {
			if (token == null) throw new ArgumentNullException(nameof(token));
			var request = new RestRequest(AuthenticationRefreshRelativeUrl, Method.POST);
			request.Authenticate(token);
			IRestResponse<AuthenticationResult> response = await RefreshClient.ExecuteTaskAsync<AuthenticationResult>(request, cancellationToken);
			// A 401 counts as a rejection only when the exchange completed; timeouts and network
			// failures fall through to the IsOk check below.
			if (response.ResponseStatus == ResponseStatus.Completed && response.StatusCode == HttpStatusCode.Unauthorized)
				return false;
			Exception exception;
			if (!response.IsOk(out exception, HttpStatusCode.OK)) throw exception;
			// A 200 response with no token value throws instead of publishing an empty token to
			// subscribers.
			if (response?.Data?.AuthenticationToken?.Value == null) throw new NullReferenceException("AuthenticationToken.Value was null");
			TokenSubject.OnNext(response.Data.AuthenticationToken);
			return true;
		}

		/// <summary>
		/// Asks the server who the token belongs to; a rejected token gives null.
		/// </summary>
		public async Task<IUserInfo> ValidateAuthentication(AuthenticationToken token, CancellationToken cancellationToken = default) {
			if (token == null) throw new ArgumentNullException(nameof(token));
			var request = new RestRequest(AuthenticationValidateRelativeUrl, Method.GET);
			request.Authenticate(token);
			var response = await RefreshClient.ExecuteTaskAsync<Quatavio.Models.ValidationResult>(request, cancellationToken);
			if (response.ResponseStatus == ResponseStatus.Completed && response.StatusCode == HttpStatusCode.Unauthorized)
				return null;
			if (!response.IsOk(out var exception, HttpStatusCode.OK)) throw exception;
			return response.Data.UserInfo;
		}

		#region Nested type: AuthenticationResult

		internal class AuthenticationResult {
			[JsonProperty("meta")]
			public MetaData Meta { get; set; }

			[JsonProperty("status")]
			public string Status { get; set; }

			[JsonProperty("statusMessage")]
			public string StatusMessage { get; set; }

			[JsonProperty("tokenInfo")]
			public Quatavio.Models.AuthenticationToken AuthenticationToken { get; set; }

			#region Nested type: MetaData

			public class MetaData {
				[JsonProperty("validationUrl")]
				internal string ValidationUrl { get; set; }
			}

			#endregion
		}

		#endregion
	}
}
