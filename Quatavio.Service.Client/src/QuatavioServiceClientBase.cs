/*
 * Holds the shared request machinery for the service client. Each helper times one request with a
 * Stopwatch, sends it through Client, and turns the HTTP outcome or any exception into a
 * ClientResponse instead of letting it throw. Two ParseResponse overloads map status codes to
 * ClientStatus, one for single objects and one that unwraps a Paged body to its Items list. The
 * Execute variants differ in HTTP method, body and cancellation: GET with a caller token, POST of
 * queries with a fresh token, or any method with explicit content. BuildQuerystring supplies the
 * paging parameters that list calls append before ExecutePaged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Quatavio.Service.Client.ClientModel.Data;
using Quatavio.Service.Client.Client;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Net.Http;

namespace Quatavio.Service.Client
{
    public class QuatavioServiceClientBase
    {
        /// <summary>
        /// Set by the derived constructor; every helper and SessionId dereference it.
        /// </summary>
        protected IRequestClient Client { get; set; }
        public IRequestFactory Requests { get; set; }
        public string SessionId => Client.SessionId();

        /// <summary>
        /// Checks run in order and the first match wins: success wraps Data, 401 becomes
        /// AuthenticationFailure, 500 to 599 becomes ServerFailure, 404 also becomes ServerFailure
        /// with "Not Found" when the reason is blank, and anything else, such as 403, becomes
        /// UnknownFailure. Failures carry a null item and the reason phrase as message.
        /// </summary>
        protected static ClientResponse<T> ParseResponse<T>(Response<T> result)
            where T : class
        {
            ClientResponse<T> item;
            if (result.ResponseMessage.IsSuccessStatusCode)
            {
                // All is well...
                item = new ClientResponse<T>(result.Data);
            }
            else if (result.ResponseMessage?.StatusCode == HttpStatusCode.Unauthorized)
            {
                item = new ClientResponse<T>(default(T), ClientStatus.AuthenticationFailure, result.ResponseMessage?.ReasonPhrase);
            }
            else if ((int?)result.ResponseMessage?.StatusCode >= 500 && (int?)result.ResponseMessage?.StatusCode < 600)
            {
                item = new ClientResponse<T>(default(T), ClientStatus.ServerFailure, result.ResponseMessage?.ReasonPhrase);
            }
            else if (result.ResponseMessage?.StatusCode == HttpStatusCode.NotFound)
            {
                item = new ClientResponse<T>(default(T), ClientStatus.ServerFailure, string.IsNullOrWhiteSpace(result.ResponseMessage?.ReasonPhrase) ? "Not Found" : result.ResponseMessage?.ReasonPhrase);
            }
            else
            {
                item = new ClientResponse<T>(default(T), ClientStatus.UnknownFailure, result.ResponseMessage?.ReasonPhrase);
            }
            return item;
        }

        /// <summary>
        /// Same mapping as the single-object overload, but a success returns only the page's Items
        /// list and the paging counts are not kept.
        /// </summary>
        protected static ClientResponse<List<T>> ParseResponse<T>(Response<Paged<T>> result)
        {
            ClientResponse<List<T>> item;
            if (result.ResponseMessage.IsSuccessStatusCode)
            {
                // All is well...
                item = new ClientResponse<List<T>>(result.Data.Items);
            }
            else if (result.ResponseMessage?.StatusCode == HttpStatusCode.Unauthorized)
            {
                item = new ClientResponse<List<T>>(null, ClientStatus.AuthenticationFailure, result.ResponseMessage?.ReasonPhrase);
            }
            else if ((int?)result.ResponseMessage?.StatusCode >= 500 && (int?)result.ResponseMessage?.StatusCode < 600)
            {
                item = new ClientResponse<List<T>>(null, ClientStatus.ServerFailure, result.ResponseMessage?.ReasonPhrase);
            }
            else if (result.ResponseMessage?.StatusCode == HttpStatusCode.NotFound)
            {
                item = new ClientResponse<List<T>>(null, ClientStatus.ServerFailure, string.IsNullOrWhiteSpace(result.ResponseMessage?.ReasonPhrase) ? "Not Found" : result.ResponseMessage?.ReasonPhrase);
            }
            else
            {
                item = new ClientResponse<List<T>>(null, ClientStatus.UnknownFailure, result.ResponseMessage?.ReasonPhrase);
            }
            return item;
        }

        /// <summary>
        /// GET with the caller's token; one request fetches one page, so callers pass a URL that
        /// already asks for everything.
        /// </summary>
        protected ClientResponse<List<T>> ExecutePaged<T>(string url, CancellationToken token)
            where T : class
        {
            var sw = new Stopwatch();
            ClientResponse<List<T>> item = null;

            try
            {
                sw.Start();
                var result = Client.Execute<Paged<T>>(HttpMethod.Get, url, token, null);

                // 410 is tested before ParseResponse, which would otherwise report it as
                // UnknownFailure, and is turned into Gone with a fixed message.
                if (result.ResponseMessage.StatusCode == HttpStatusCode.Gone)
                {
                    item = new ClientResponse<List<T>>
                        (null, ClientStatus.Gone, "Model has been unassigned.");
                }
                else
                {
                    item = ParseResponse<T>(result);
                }
            }
            catch (Exception ex)
            {
                // An exception after the caller canceled is reported as Canceled, any other as
                // UnknownFailure, with the exception message either way.
                if (token.IsCancellationRequested)
                {
                    item = new ClientResponse<List<T>>
                        (null, ClientStatus.Canceled, ex.Message);
                }
                else
                {
                    item = new ClientResponse<List<T>>
                        (null, ClientStatus.UnknownFailure, ex.Message);
                }
            }
            finally
            {
                sw.Stop();
                // The finally block runs on every path, so failed calls are timed too.
                if (item != null)
                {
                    item.ExecutionTime = sw.Elapsed;
                }
            }

            return item;
        }

        /// <summary>
        /// DELETE with a new token that can never be canceled, so every exception is reported as
        /// UnknownFailure; there is no Gone check, so a 410 maps to UnknownFailure.
        /// </summary>
        protected ClientResponse<T> Cancel<T>(string url) where T : class
        {
            var sw = new Stopwatch();
            ClientResponse<T> item = null;

            try
            {
                sw.Start();
                var result = Client.Execute<T>(HttpMethod.Delete, url, new CancellationToken(), null);
                item = ParseResponse<T>(result);
            }
            catch (Exception ex)
            {
                item = new ClientResponse<T>(default(T), ClientStatus.UnknownFailure, ex.Message);
            }
            finally
            {
                sw.Stop();
                if (item != null)
                {
                    item.ExecutionTime = sw.Elapsed;
                }
            }

            return item;
        }

        /// <summary>
        /// POST with a fresh token, so these calls cannot be canceled. The body is the single query
        /// object when exactly one is passed, otherwise the whole array; calling with none sends an
        /// empty array.
        /// </summary>
        protected ClientResponse<T> Execute<T>(string url, params Query[] queries)
            where T : class
        {
            var sw = new Stopwatch();
            ClientResponse<T> item = null;

            try
            {
                sw.Start();
                var result = Client.Execute<T>(HttpMethod.Post, url, new CancellationToken(), queries.Length == 1 ? queries[0] : (object)queries);

                if (result.ResponseMessage.StatusCode == HttpStatusCode.Gone)
                {
                    item = new ClientResponse<T>(default(T), ClientStatus.Gone, "Model has been unassigned.");
                }
                else
                {
                    item = ParseResponse<T>(result);
                }
            }
            catch (Exception ex)
            {
                item = new ClientResponse<T>(default(T), ClientStatus.UnknownFailure, ex.Message);
            }
            finally
            {
                sw.Stop();

                if (item != null)
                {
                    item.ExecutionTime = sw.Elapsed;
                }
            }

            return item;
        }


        /// <summary>
        /// GET with the caller's token; unlike the POST and paged helpers it has no Gone check, so
        /// a 410 lands in ParseResponse's UnknownFailure branch.
        /// </summary>
        protected ClientResponse<T> Execute<T>(string url, CancellationToken token)
            where T : class
        {
            var sw = new Stopwatch();
            ClientResponse<T> item = null;

            try
            {
                sw.Start();
                var result = Client.Execute<T>(HttpMethod.Get, url, token, null);
                item = ParseResponse<T>(result);
            }
            catch (Exception ex)
            {
                if (token.IsCancellationRequested)
                {
                    item = new ClientResponse<T>(default(T), ClientStatus.Canceled, ex.Message);

                }
                else
                {
                    item = new ClientResponse<T>(default(T), ClientStatus.UnknownFailure, ex.Message);

                }
            }
            finally
            {
                sw.Stop();
                if (item != null)
                {
                    item.ExecutionTime = sw.Elapsed;
                }
            }

            return item;
        }

        /// <summary>
        /// Lets the caller pick the HTTP method and passes the content array through unchanged,
        /// even when it is empty.
        /// </summary>
        protected ClientResponse<T> Execute<T>(string url, CancellationToken token, HttpMethod method, params object[] content)
            where T : class
        {
            var sw = new Stopwatch();
            ClientResponse<T> item = null;

            try
            {
                sw.Start();
                var result = Client.Execute<T>(method, url, token, content);
                item = ParseResponse<T>(result);
            }
            catch (Exception ex)
            {
                item = token.IsCancellationRequested
                    ? new ClientResponse<T>(default(T), ClientStatus.Canceled, ex.Message)
                    : new ClientResponse<T>(default(T), ClientStatus.UnknownFailure, ex.Message);
            }
            finally
            {
                sw.Stop();
                if (item != null)
                {
                    item.ExecutionTime = sw.Elapsed;
                }
            }

            return item;
        }

        /// <summary>
        /// Trims trailing slashes, then appends '?' and the default parameters joined by '&amp;'.
        /// Example: "/api/workspaces/" becomes "/api/workspaces?offset=0&amp;limit=2147483647".
        /// Keys and values are inserted without encoding.
        /// </summary>
        protected string BuildQuerystring(string baseUrl)
        {
            List<string> queries = new List<string>();

            foreach (var pair in DefaultQueryParameters)
            {
                queries.Add(string.Format("{0}={1}", pair.Key, pair.Value));
            }
            var queryStrings = queries.ToArray();
            return baseUrl.TrimEnd('/') + '?' + string.Join("&", queryStrings);
        }

        /// <summary>
        /// Per-instance dictionary: the property has no setter, but its entries can still be
        /// changed, and any change affects every later list call made through this instance.
        /// </summary>
        protected Dictionary<string, string> DefaultQueryParameters { get; } = new Dictionary<string, string>() {
            { "offset", "0" },
            { "limit", $"{int.MaxValue}" }
        };
    }
}
