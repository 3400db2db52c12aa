/*
 * Extension methods that wrap RestSharp calls for this plugin: they check responses, attach the
 * auth token header and customer cookie, and turn a paged GET into an observable stream of items.
 * PaginatedGet builds a request with selection, offset and limit query parameters, waits for the
 * client task, executes the request and unwraps the Response<T> envelope. ClientAcquired,
 * DataAcquired and Failed form the continuation chain that pushes items or errors to the observer,
 * and IsOk decides whether a response counts as success. The request is sent only when the
 * returned observable is subscribed, and subscribers that arrive while a call is running share
 * that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.Plugins.Data.Models;
using Newtonsoft.Json;
using RestSharp;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using Dorrilia.Plugins.Data.Quatavio.Models;
using AuthenticationToken = Dorrilia.Plugins.Data.Models.AuthenticationToken;

namespace Dorrilia.Plugins.Data.Quatavio {
    public static class InternalExtensions {
        /// <summary>
        /// Query parameter names the server reads; Skip and Take map to its offset and limit.
        /// </summary>
        internal const string PagesSelected = "pageSelection";
        internal const string Skip = "offset";
        internal const string Take = "limit";

        internal const string AuthorisationHeaderName = "Authorization";
        internal const string AuthorisationHeaderPartialValue = "DorriliaAuthToken ";
        internal const string AuthorisationCustomerIDName = "AP_CUST_ID";

        /// <summary>
        /// Classifies a response and returns false with a matching exception from the first check
        /// that fails. Order matters: the transport status (None, Error or Aborted, TimedOut) is
        /// checked before any HTTP code, so a failed connection is never reported by its code. A
        /// 504 becomes a TimeoutException, and a 401 or 403 becomes an UnauthorizedAccessException
        /// even if statusCode names that code. Example: with the default OK, a 201 fails with a
        /// WebException, and so does a 200 whose Data is null.
        /// </summary>
        internal static bool IsOk<T>
                                    (this IRestResponse<T> response,
                                     out Exception exception,
                                     HttpStatusCode statusCode = HttpStatusCode.OK) {
            if(response == null) throw new ArgumentNullException(nameof(response));

            var status = response.ResponseStatus;
            var code = response.StatusCode;

            if(status == ResponseStatus.None) {
                exception = new Exception($"{response.Request.Resource} : Unsure how to handle the specified IRestResonse");

                return false;
            }

            if(status == ResponseStatus.Error || status == ResponseStatus.Aborted) {
                exception = new WebException(
                                             $"{response.Request.Resource} : ResponseCode was {status} : " +
                                             $"{response?.ErrorMessage}");

                return false;
            }

            if(status == ResponseStatus.TimedOut || code == HttpStatusCode.GatewayTimeout) {
                exception = new TimeoutException($"{response.Request.Resource} : {response?.ErrorMessage}");

                return false;
            }

            if(code == HttpStatusCode.Unauthorized || code == HttpStatusCode.Forbidden) {
                exception = new UnauthorizedAccessException($"{response.Request.Resource}");

                return false;
            }

            if(code != statusCode) {
                exception = new WebException($"{response.Request.Resource} : HttpStatusCode was {response.StatusCode}");

                return false;
            }

            if(response.Data == null) {
                exception = new WebException($"{response.Request.Resource} : {nameof(response.Data)} was null");

                return false;
            }

            exception = null;

            return true;
        }

        /// <summary>
        /// Replaces the client's default parameters with the auth header and, if present, the
        /// customer cookie, so repeated calls do not stack headers.
        /// </summary>
        public static void Authenticate(this IRestClient client, AuthenticationToken authenticationToken) {
            if(client == null) throw new ArgumentNullException(nameof(client));
            if(authenticationToken == null) throw new ArgumentNullException(nameof(authenticationToken));

            UnAuthenticate(client);
            AddAuthenticationHeader(client.DefaultParameters, authenticationToken);
        }

        /// <summary>
        /// Clears every default parameter on the client, not only the ones Authenticate added.
        /// </summary>
        public static void UnAuthenticate(this IRestClient client) {
            if(client == null) throw new ArgumentNullException(nameof(client));

            client.DefaultParameters.Clear();
        }

        /// <summary>
        /// Adds the auth parameters to this one request; unlike the client overload it removes
        /// nothing first, so calling it twice adds the header twice.
        /// </summary>
        public static void Authenticate(this IRestRequest request, AuthenticationToken authenticationToken) {
            if(request == null) throw new ArgumentNullException(nameof(request));
            if(authenticationToken == null) throw new ArgumentNullException(nameof(authenticationToken));

            AddAuthenticationHeader(request.Parameters, authenticationToken);
        }

        /// <summary>
        /// The token goes in the Authorization header with the scheme prefix, so a token "abc" is
        /// sent as "DorriliaAuthToken abc". The customer id is sent as a cookie only when it is
        /// non-empty.
        /// </summary>
        private static void AddAuthenticationHeader(IList<Parameter> parameters,
                                                    AuthenticationToken authenticationToken) {
            parameters.Add(new Parameter(AuthorisationHeaderName,
                AuthorisationHeaderPartialValue + authenticationToken.Value,
                ParameterType.HttpHeader));

            if(!string.IsNullOrEmpty(authenticationToken.CustomerID)) {
                parameters.Add(new Parameter(AuthorisationCustomerIDName,
                    authenticationToken.CustomerID,
                    ParameterType.Cookie));
            }
        }

        /// <summary>
        /// Wraps an already available client in a completed task so that the task-based overload
        /// does the work.
        /// </summary>
        internal static IObservable<T> PaginatedGet<T>(this IRestClient client,
                                                       string relativeUrl,
                                                       uint skip = 0,
                                                       uint? take = null,
                                                       CancellationToken cancellationToken = default(CancellationToken)) {
            return PaginatedGet<T>(Task.FromResult(client), relativeUrl, skip, take, cancellationToken);
        }

        /// <summary>
        /// Same as the overload below, with no page selection.
        /// </summary>
        internal static IObservable<T> PaginatedGet<T>(this Task<IRestClient> clientAcquisition,
                                                       string relativeUrl,
                                                       uint skip = 0,
                                                       uint? take = null,
                                                       CancellationToken cancellationToken
                                                           = default(CancellationToken)) {
            return PaginatedGet<T>(clientAcquisition, relativeUrl, null, skip, take, cancellationToken);
        }

        /// <summary>
        /// Builds the request eagerly but executes it lazily, since nothing is sent until the
        /// returned observable is subscribed. Example: skip 20, take 10 and ids {3, 7} give
        /// pageSelection=3,7, offset=20 and limit=10; skip 0 and a null take leave offset and limit
        /// out of the query.
        /// </summary>
        internal static IObservable<T> PaginatedGet<T>(this Task<IRestClient> clientAcquisition,
                                                       string relativeUrl,
                                                       long[] selectedPageMemberIDs,
                                                       uint skip = 0,
                                                       uint? take = null,
                                                       CancellationToken cancellationToken
                                                           = default(CancellationToken)) {
            if(clientAcquisition == null) throw new ArgumentNullException(nameof(clientAcquisition));
            if(relativeUrl == null) throw new ArgumentNullException(nameof(relativeUrl));

            // A take of zero completes at once without contacting the server.
            if(take.HasValue && take == 0) {
                return Enumerable.Empty<T>()
                                 .ToObservable();
            }

            var request = new RestRequest(relativeUrl);

            if(selectedPageMemberIDs != null && selectedPageMemberIDs.Any()) {
                // The ids are joined with commas and added without URL encoding, so the commas are
                // sent literally.
                request.AddQueryParameter(PagesSelected, string.Join(",", selectedPageMemberIDs), false);
            }

            if(skip > 0) {
                request.AddQueryParameter(Skip, skip.ToString());
            }

            if(take.HasValue) {
                request.AddQueryParameter(Take, take.ToString());
            }

            // Each subscription to source attaches its own pair of continuations to the client
            // task, and exactly one of them runs: ClientAcquired on success, or Failed on fault or
            // cancellation. Disposing the subscription does not stop the call; only
            // cancellationToken does. Every execution reuses the same request object.
            var source = Observable.Create<T>(observer => {
                                    clientAcquisition.ContinueWith(anticedant =>
                                                                       ClientAcquired(anticedant,
                                                                                      request,
                                                                                      observer,
                                                                                      cancellationToken),
                                                                   TaskContinuationOptions
                                                                       .OnlyOnRanToCompletion);

                                    clientAcquisition.ContinueWith(anticedant => Failed(anticedant, observer),
                                                                   TaskContinuationOptions.NotOnRanToCompletion);

                                    return Disposable.Empty;
                                });

            // gate guards shared, the published sequence for the call in flight; shared is null
            // until the first subscriber arrives.
            var gate = new object();
            IObservable<T> shared = null;
            // Cleared before the end is passed on, so a subscriber that subscribes again from
            // its own OnError or OnCompleted (a retry) already gets a new request.
            Action reset = () => { lock(gate) { shared = null; } };

            // Defer makes each subscriber look up shared at subscribe time. While a call is
            // running, later subscribers join it through RefCount instead of starting another one.
            return Observable.Defer(() => {
                lock(gate) {
                    return shared ?? (shared = source.Do(_ => { }, _ => reset(), reset)
                                                      .Publish()
                                                      .RefCount());
                }
            });
        }

        /// <summary>
        /// Runs only after the client task has completed, so reading Result neither blocks nor
        /// throws. The body is deserialized as the Response&lt;T&gt; envelope, and the two
        /// continuations separate success from fault or cancellation.
        /// </summary>
        private static void ClientAcquired<T>
                                        (Task<IRestClient> anticedant,
                                         RestRequest request,
                                         IObserver<T> observer,
                                         CancellationToken cancellationToken) {
            var callTask = anticedant.Result.ExecuteTaskAsync<Response<T>>(request, cancellationToken);
            callTask.ContinueWith(x => DataAcquired(x, observer), TaskContinuationOptions.OnlyOnRanToCompletion);
            callTask.ContinueWith(x => Failed(x, observer), TaskContinuationOptions.NotOnRanToCompletion);
        }

        /// <summary>
        /// Passes the envelope through IsOk, rejects a null items array, then emits each item in
        /// array order; the finally block completes the observer on every path.
        /// </summary>
        private static void DataAcquired<T>(Task<IRestResponse<Response<T>>> anticedant, IObserver<T> observer) {
            try {
                if(!anticedant.Result.IsOk(out var exception)) {
                    observer.OnError(exception);

                    return;
                }

                if(anticedant.Result.Data.Items == null) {
                    observer.OnError(new WebException("Paginated call returned null items"));

                    return;
                }

                foreach(var item in anticedant.Result.Data.Items) {
                    observer.OnNext(item);
                }
            } finally {
                observer.OnCompleted();
            }
        }

        /// <summary>
        /// Handles a cancelled or faulted task: cancellation becomes a TaskCanceledException, and
        /// each inner exception of a fault is passed to OnError in turn.
        /// </summary>
        private static void Failed<T>(Task anticedant, IObserver<T> observer) {
            if(anticedant.Status == TaskStatus.Canceled) {
                observer.OnError(new TaskCanceledException(anticedant));
            }

            var ex = anticedant?.Exception?.InnerExceptions;

            foreach(var e in ex ?? Enumerable.Empty<Exception>()) {
                observer.OnError(e);
            }
        }

        /// <summary>
        /// JSON envelope of a paged reply. The shown code reads only Items; the other fields give
        /// the page position, whether more pages exist, and the total count.
        /// </summary>
        internal class Response<T> {
            [JsonProperty("offset")]
            public int Offset { get; set; }

            [JsonProperty("limit")]
            public int Limit { get; set; }

            [JsonProperty("more")]
            public bool HasMore { get; set; }

            [JsonProperty("total")]
            public int ItemsCount { get; set; }

            [JsonProperty("items")]
            public T[] Items { get; set; }
        }
    }
}
