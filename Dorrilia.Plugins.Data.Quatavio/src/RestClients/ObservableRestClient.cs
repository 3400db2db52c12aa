/*
 * Wraps a RestSharp client so its outgoing requests can be watched. Each execute method first goes
 * through Observe, which publishes the request on RequestSteam. Observe then scans the inner
 * client's cookies for a session cookie to publish on SessionId, and returns the inner client to
 * run the call. Settings, BuildUri, DownloadData, handler and serializer members go straight to
 * the inner client and are not observed. Both streams are plain subjects, so only subscribers
 * present at the time of a call see it and nothing is buffered.
 */
namespace Dorrilia.Plugins.Data.Quatavio.RestClients {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Net;
	using System.Reactive.Subjects;
	using System.Text;
	using System.Threading;
	using System.Threading.Tasks;

	using RestSharp;
	using RestSharp.Authenticators;
	using RestSharp.Deserializers;
	using RestSharp.Serialization;

	/// <summary>
	/// Holds no client state of its own; apart from the two subjects, everything lives in the
	/// wrapped client.
	/// </summary>
	[SuppressMessage("ReSharper", "NotAccessedField.Local")]
	[ExcludeFromCodeCoverage]
	public class ObservableRestClient : IRestClient {
		/// <summary>
		/// Receives each forwarded call and owns cookies, base URL, handlers and all settings,
		/// which are not held in this wrapper.
		/// </summary>
		readonly IRestClient UnderlyingClient;
		/// <summary>
		/// OnNext runs subscribers synchronously on the calling thread before the request is sent,
		/// so a slow or throwing subscriber delays or stops the call.
		/// </summary>
		readonly Subject<IRestRequest> RequestSubject = new Subject<IRestRequest>();
		/// <summary>
		/// Emits the session cookie value on every observed request while the cookie exists,
		/// repeating the same value each time with no de-duplication.
		/// </summary>
		readonly Subject<string> SessionIdSubject = new Subject<string>();

		public ObservableRestClient(IRestClient underlyingClient) {
			if (underlyingClient == null) throw new ArgumentNullException(nameof(underlyingClient));
			UnderlyingClient = underlyingClient;
		}

		/// <summary>
		/// A hot stream: subscribe before issuing calls in order to see them.
		/// </summary>
		public IObservable<IRestRequest> RequestSteam => RequestSubject;
		public IObservable<string> SessionId => SessionIdSubject;

		/// <summary>
		/// The request is published before the cookie scan, and both happen before execution. So
		/// subscribers see the request as built, and the session value comes from cookies stored by
		/// earlier responses, not from the one this call will receive.
		/// </summary>
		IRestClient Observe(IRestRequest request) {
			RequestSubject.OnNext(request);
			observeCookie();
			return UnderlyingClient;
		}

		void observeCookie() {
			// The null-conditional operators skip the scan when there is no cookie container, and
			// a count of zero skips it too.
			if (UnderlyingClient?.CookieContainer?.Count > 0) {
				// Only cookies that match BaseUrl are listed; CookieContainer.GetCookies throws on
				// a null URI, so a client with cookies but no base URL fails here before the
				// request is sent.
				foreach (Cookie cookie in UnderlyingClient?.CookieContainer?.GetCookies(UnderlyingClient.BaseUrl)) {
					// The comparison is ordinal and case-sensitive, so only a cookie named exactly
					// JSESSIONID matches; several matching cookies each emit their value.
					if (cookie.Name == "JSESSIONID") SessionIdSubject.OnNext(cookie.Value);
				}
			}
		}

		/// <summary>
		/// Each execute overload below has the same shape: Observe, then the same call with the
		/// same arguments on the inner client, so the response or task returned is the inner
		/// client's own.
		/// </summary>
		public IRestResponse Execute(IRestRequest request) { return Observe(request).Execute(request); }
		public IRestResponse Execute(IRestRequest request, Method httpMethod) { return Observe(request).Execute(request, httpMethod); }
		public IRestResponse<T> Execute<T>(IRestRequest request) { return Observe(request).Execute<T>(request); }
		public IRestResponse<T> Execute<T>(IRestRequest request, Method httpMethod) { return Observe(request).Execute<T>(request, httpMethod); }

		public IRestResponse ExecuteAsGet(IRestRequest request, string httpMethod) { return Observe(request).ExecuteAsGet(request, httpMethod); }
		public IRestResponse<T> ExecuteAsGet<T>(IRestRequest request, string httpMethod) { return Observe(request).ExecuteAsGet<T>(request, httpMethod); }
		public IRestResponse ExecuteAsPost(IRestRequest request, string httpMethod) { return Observe(request).ExecuteAsPost(request, httpMethod); }
		public IRestResponse<T> ExecuteAsPost<T>(IRestRequest request, string httpMethod) { return Observe(request).ExecuteAsPost<T>(request, httpMethod); }

		/// <summary>
		/// In the callback overloads the request is published when the call starts, not when the
		/// callback fires, and the returned handle belongs to the inner request.
		/// </summary>
		public RestRequestAsyncHandle ExecuteAsync(IRestRequest request, Action<IRestResponse, RestRequestAsyncHandle> callback) { return Observe(request).ExecuteAsync(request, callback); }
		public RestRequestAsyncHandle ExecuteAsync(IRestRequest request, Action<IRestResponse, RestRequestAsyncHandle> callback, Method httpMethod) { return Observe(request).ExecuteAsync(request, callback, httpMethod); }
		public RestRequestAsyncHandle ExecuteAsync<T>(IRestRequest request, Action<IRestResponse<T>, RestRequestAsyncHandle> callback) { return Observe(request).ExecuteAsync<T>(request, callback); }
		public RestRequestAsyncHandle ExecuteAsync<T>(IRestRequest request, Action<IRestResponse<T>, RestRequestAsyncHandle> callback, Method httpMethod) { return Observe(request).ExecuteAsync<T>(request, callback, httpMethod); }

		public RestRequestAsyncHandle ExecuteAsyncGet(IRestRequest request, Action<IRestResponse, RestRequestAsyncHandle> callback, string httpMethod) { return Observe(request).ExecuteAsyncGet(request, callback, httpMethod); }
		public RestRequestAsyncHandle ExecuteAsyncGet<T>(IRestRequest request, Action<IRestResponse<T>, RestRequestAsyncHandle> callback, string httpMethod) { return Observe(request).ExecuteAsyncGet<T>(request, callback, httpMethod); }
		public RestRequestAsyncHandle ExecuteAsyncPost(IRestRequest request, Action<IRestResponse, RestRequestAsyncHandle> callback, string httpMethod) { return Observe(request).ExecuteAsyncPost(request, callback, httpMethod); }
		public RestRequestAsyncHandle ExecuteAsyncPost<T>(IRestRequest request, Action<IRestResponse<T>, RestRequestAsyncHandle> callback, string httpMethod) { return Observe(request).ExecuteAsyncPost<T>(request, callback, httpMethod); }

		/// <summary>
		/// The task overloads publish synchronously before the task exists, so a request shows up
		/// on the stream even if its task is later cancelled or faults.
		/// </summary>
		public Task<IRestResponse<T>> ExecuteGetTaskAsync<T>(IRestRequest request) { return Observe(request).ExecuteGetTaskAsync<T>(request); }
		public Task<IRestResponse<T>> ExecuteGetTaskAsync<T>(IRestRequest request, CancellationToken token) { return Observe(request).ExecuteGetTaskAsync<T>(request, token); }
		public Task<IRestResponse> ExecuteGetTaskAsync(IRestRequest request) { return Observe(request).ExecuteGetTaskAsync(request); }
		public Task<IRestResponse> ExecuteGetTaskAsync(IRestRequest request, CancellationToken token) { return Observe(request).ExecuteGetTaskAsync(request, token); }

		public Task<IRestResponse<T>> ExecutePostTaskAsync<T>(IRestRequest request) { return Observe(request).ExecutePostTaskAsync<T>(request); }
		public Task<IRestResponse<T>> ExecutePostTaskAsync<T>(IRestRequest request, CancellationToken token) { return Observe(request).ExecutePostTaskAsync<T>(request, token); }
		public Task<IRestResponse> ExecutePostTaskAsync(IRestRequest request) { return Observe(request).ExecutePostTaskAsync(request); }
		public Task<IRestResponse> ExecutePostTaskAsync(IRestRequest request, CancellationToken token) { return Observe(request).ExecutePostTaskAsync(request, token); }

		public Task<IRestResponse<T>> ExecuteTaskAsync<T>(IRestRequest request, CancellationToken token) { return Observe(request).ExecuteTaskAsync<T>(request, token); }
		public Task<IRestResponse<T>> ExecuteTaskAsync<T>(IRestRequest request) { return Observe(request).ExecuteTaskAsync<T>(request); }
		public Task<IRestResponse<T>> ExecuteTaskAsync<T>(IRestRequest request, Method httpMethod) { return Observe(request).ExecuteTaskAsync<T>(request, httpMethod); }
		public Task<IRestResponse> ExecuteTaskAsync(IRestRequest request, CancellationToken token) { return Observe(request).ExecuteTaskAsync(request, token); }
		public Task<IRestResponse> ExecuteTaskAsync(IRestRequest request, CancellationToken token, Method httpMethod) { return Observe(request).ExecuteTaskAsync(request, token, httpMethod); }
		public Task<IRestResponse> ExecuteTaskAsync(IRestRequest request) { return Observe(request).ExecuteTaskAsync(request); }

		/// <summary>
		/// Calls land on the inner client, so any delegation between its own overloads never comes
		/// back through this wrapper; each call made here is published exactly once.
		/// </summary>
		public Task<IRestResponse> ExecuteAsync(IRestRequest request, CancellationToken cancellationToken = default) { return Observe(request).ExecuteAsync(request, cancellationToken); }
		public Task<IRestResponse> ExecuteAsync(IRestRequest request, Method httpMethod, CancellationToken cancellationToken = default) { return Observe(request).ExecuteAsync(request, httpMethod, cancellationToken); }
		public Task<IRestResponse<T>> ExecuteAsync<T>(IRestRequest request, CancellationToken cancellationToken = default) { return Observe(request).ExecuteAsync<T>(request, cancellationToken); }
		public Task<IRestResponse<T>> ExecuteAsync<T>(IRestRequest request, Method httpMethod, CancellationToken cancellationToken = default) { return Observe(request).ExecuteAsync<T>(request, httpMethod, cancellationToken); }
		public Task<IRestResponse> ExecuteGetAsync(IRestRequest request, CancellationToken cancellationToken = default) { return Observe(request).ExecuteGetAsync(request, cancellationToken); }
		public Task<IRestResponse<T>> ExecuteGetAsync<T>(IRestRequest request, CancellationToken cancellationToken = default) { return Observe(request).ExecuteGetAsync<T>(request, cancellationToken); }
		public Task<IRestResponse> ExecutePostAsync(IRestRequest request, CancellationToken cancellationToken = default) { return Observe(request).ExecutePostAsync(request, cancellationToken); }
		public Task<IRestResponse<T>> ExecutePostAsync<T>(IRestRequest request, CancellationToken cancellationToken = default) { return Observe(request).ExecutePostAsync<T>(request, cancellationToken); }

		#region Interface Members

		/// <summary>
		/// observeCookie reads whichever container is set here, so swapping it changes which
		/// session value gets reported.
		/// </summary>
		public CookieContainer CookieContainer { get => UnderlyingClient.CookieContainer; set => UnderlyingClient.CookieContainer = value; }
		public bool AutomaticDecompression { get => UnderlyingClient.AutomaticDecompression; set => UnderlyingClient.AutomaticDecompression = value; }
		public int? MaxRedirects { get => UnderlyingClient.MaxRedirects; set => UnderlyingClient.MaxRedirects = value; }
		public string UserAgent { get => UnderlyingClient.UserAgent; set => UnderlyingClient.UserAgent = value; }
		public int Timeout { get => UnderlyingClient.Timeout; set => UnderlyingClient.Timeout = value; }
		public int ReadWriteTimeout { get => UnderlyingClient.ReadWriteTimeout; set => UnderlyingClient.ReadWriteTimeout = value; }
		public bool UseSynchronizationContext { get => UnderlyingClient.UseSynchronizationContext; set => UnderlyingClient.UseSynchronizationContext = value; }
		public IAuthenticator Authenticator { get => UnderlyingClient.Authenticator; set => UnderlyingClient.Authenticator = value; }
		/// <summary>
		/// Also decides which cookies observeCookie considers.
		/// </summary>
		public Uri BaseUrl { get => UnderlyingClient.BaseUrl; set => UnderlyingClient.BaseUrl = value; }
		public Encoding Encoding { get => UnderlyingClient.Encoding; set => UnderlyingClient.Encoding = value; }
		public string ConnectionGroupName { get => UnderlyingClient.ConnectionGroupName; set => UnderlyingClient.ConnectionGroupName = value; }
		public bool PreAuthenticate { get => UnderlyingClient.PreAuthenticate; set => UnderlyingClient.PreAuthenticate = value; }
		public bool UnsafeAuthenticatedConnectionSharing { get => UnderlyingClient.UnsafeAuthenticatedConnectionSharing; set => UnderlyingClient.UnsafeAuthenticatedConnectionSharing = value; }
		public System.Collections.Generic.IList<Parameter> DefaultParameters => UnderlyingClient.DefaultParameters;
		public string BaseHost { get => UnderlyingClient.BaseHost; set => UnderlyingClient.BaseHost = value; }
		public bool AllowMultipleDefaultParametersWithSameName { get => UnderlyingClient.AllowMultipleDefaultParametersWithSameName; set => UnderlyingClient.AllowMultipleDefaultParametersWithSameName = value; }
		public System.Security.Cryptography.X509Certificates.X509CertificateCollection ClientCertificates { get => UnderlyingClient.ClientCertificates; set => UnderlyingClient.ClientCertificates = value; }
		public System.Net.IWebProxy Proxy { get => UnderlyingClient.Proxy; set => UnderlyingClient.Proxy = value; }
		public System.Net.Cache.RequestCachePolicy CachePolicy { get => UnderlyingClient.CachePolicy; set => UnderlyingClient.CachePolicy = value; }
		public bool Pipelined { get => UnderlyingClient.Pipelined; set => UnderlyingClient.Pipelined = value; }
		public bool FollowRedirects { get => UnderlyingClient.FollowRedirects; set => UnderlyingClient.FollowRedirects = value; }
		public System.Net.Security.RemoteCertificateValidationCallback RemoteCertificateValidationCallback { get => UnderlyingClient.RemoteCertificateValidationCallback; set => UnderlyingClient.RemoteCertificateValidationCallback = value; }
		public bool FailOnDeserializationError { get => UnderlyingClient.FailOnDeserializationError; set => UnderlyingClient.FailOnDeserializationError = value; }
		public bool ThrowOnDeserializationError { get => UnderlyingClient.ThrowOnDeserializationError; set => UnderlyingClient.ThrowOnDeserializationError = value; }
		public bool ThrowOnAnyError { get => UnderlyingClient.ThrowOnAnyError; set => UnderlyingClient.ThrowOnAnyError = value; }

		/// <summary>
		/// Handlers are registered on the inner client, which is the one that parses responses.
		/// </summary>
		public void AddHandler(string contentType, IDeserializer deserializer) { UnderlyingClient.AddHandler(contentType, deserializer); }
		/// <summary>
		/// Only computes the address on the inner client and sends nothing, so it is not published.
		/// </summary>
		public Uri BuildUri(IRestRequest request) => UnderlyingClient.BuildUri(request);
		public void ClearHandlers() { UnderlyingClient.ClearHandlers(); }
		public void ConfigureWebRequest(Action<HttpWebRequest> configurator) { UnderlyingClient.ConfigureWebRequest(configurator); }
		public IRestResponse<T> Deserialize<T>(IRestResponse response) => UnderlyingClient.Deserialize<T>(response);
		/// <summary>
		/// Sends through the inner client without Observe, so these requests never appear on
		/// RequestSteam and never trigger a session cookie scan.
		/// </summary>
		public byte[] DownloadData(IRestRequest request) => UnderlyingClient.DownloadData(request);
		public byte[] DownloadData(IRestRequest request, bool throwOnError) => UnderlyingClient.DownloadData(request, throwOnError);
		public void RemoveHandler(string contentType) { UnderlyingClient.RemoveHandler(contentType); }
		/// <summary>
		/// Returns the inner client's own return value rather than this wrapper, so calls chained
		/// on the result go around Observe.
		/// </summary>
		public IRestClient UseSerializer(IRestSerializer serializer) => UnderlyingClient.UseSerializer(serializer);
		public IRestClient UseSerializer(Func<IRestSerializer> serializerFactory) => UnderlyingClient.UseSerializer(serializerFactory);
		public IRestClient UseSerializer<T>() where T : IRestSerializer, new() => UnderlyingClient.UseSerializer<T>();
		public IRestClient UseUrlEncoder(Func<string, string> encoder) => UnderlyingClient.UseUrlEncoder(encoder);
		public IRestClient UseQueryEncoder(Func<string, Encoding, string> queryEncoder) => UnderlyingClient.UseQueryEncoder(queryEncoder);
		public string BuildUriWithoutQueryParameters(IRestRequest request) => UnderlyingClient.BuildUriWithoutQueryParameters(request);
		public void AddHandler(string contentType, Func<IDeserializer> deserializerFactory) { UnderlyingClient.AddHandler(contentType, deserializerFactory); }

		#endregion
	}
}
