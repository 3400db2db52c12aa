namespace Dorrilia.Plugins.Data.Quatavio.Repositories {
	using System;
	using System.Net;
	using System.Reactive.Subjects;
	using System.Threading;
	using System.Threading.Tasks;

	using Dorrilia.Plugins.Data.Models;

	using Newtonsoft.Json;

	using RestSharp;
	using ResponseStatus = RestSharp.ResponseStatus;

	/// <summary>
	/// Holds the latest access token and renews it through RefreshClient, publishing each renewed
	/// token to TokenStream.
	/// </summary>
	public abstract class AuthenticationRepository_Base {
		internal const string AuthenticationRefreshRelativeUrl = "token/refresh";

		private readonly ReplaySubject<AuthenticationToken> TokenSubject;

		protected IRestClient RefreshClient;

		/// <summary>
		/// Chains to the parameterless constructor first so TokenSubject exists before
		/// RefreshClient is set.
		/// </summary>
		public AuthenticationRepository_Base(IRestClient refreshClient) : this() {
			if (refreshClient == null) throw new ArgumentNullException(nameof(refreshClient));
			RefreshClient = refreshClient;
		}

		/// <summary>
		/// With this constructor RefreshClient stays null, so RefreshAuthentication throws until a
		/// subclass assigns it.
		/// </summary>
		public AuthenticationRepository_Base() {
			// Buffer of one: late subscribers get only the most recent token, never older ones.
			TokenSubject = new ReplaySubject<AuthenticationToken>(1);
		}

		public IObservable<AuthenticationToken> TokenStream => TokenSubject;

		/// <summary>
		/// Lets outside code push a token, for example after login, into the same replayed stream.
		/// </summary>
		public IObserver<AuthenticationToken> TokenObserver => TokenSubject;

		/// <summary>
		/// Returns false when the server rejects the token with 401, true when a new token was
		/// published; every other failure throws.
		/// </summary>
		public async Task<bool> RefreshAuthentication(AuthenticationToken token, CancellationToken cancellationToken = default) {
			if (token == null) throw new ArgumentNullException(nameof(token));
			var request = new RestRequest(AuthenticationRefreshRelativeUrl, Method.POST);
			request.Authenticate(token);
			IRestResponse<AuthenticationResult> response = await RefreshClient.ExecuteTaskAsync<AuthenticationResult>(request, cancellationToken);
			// The 401 check comes before IsOk so an expired token yields false instead of an
			// exception.
			if (response.ResponseStatus == ResponseStatus.Completed && response.StatusCode == HttpStatusCode.Unauthorized)
				return false;
			Exception exception;
			if (!response.IsOk(out exception, HttpStatusCode.OK)) throw exception;
			// Guards against a 200 reply with no token, which would otherwise put a null token
			// into the stream.
			if (response?.Data?.AuthenticationToken?.Value == null) throw new NullReferenceException("AuthenticationToken.Value was null");
			TokenSubject.OnNext(response.Data.AuthenticationToken);
			return true;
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
