/*
 * Sends log records to a REST endpoint as JSON with a token in the Authorization header. Single
 * events go to "/log/event" and batches go to "/log/events". Each request runs on a background
 * task that the caller does not wait for. The nested Builder is the intended way to create an
 * instance, because it checks the URL and token first.
 */
using System;
using System.Threading.Tasks;
using RestSharp;
using RestSharp.Serializers.Newtonsoft.Json;

namespace Dorrilia.Plugins.Excel.Logging.QUATAVIOLogAppender
{
    public class QuatavioLoggingClient
    {
        protected IRestClient Client { get; }
        private readonly string _token;

        internal QuatavioLoggingClient(IRestClient client, string token)
        {
            this.Client = client;
            this._token = token;
        }

        /// <summary>
        /// True whenever a REST client was supplied; Builder.Build always supplies one.
        /// </summary>
        public bool CanLog => Client != null;

        internal void Log(DTO.LogEvent[] events)
        {
            Post("/log/events", events);
        }

        internal void Log(DTO.LogEvent logEvent)
        {
            Post("/log/event", logEvent);
        }

        /// <summary>
        /// Builds the request on the caller's thread and then returns at once; only exceptions
        /// raised while building the request reach the catch below.
        /// </summary>
        private void Post<T>(string uriResource, T data)
        {
            try
            {
                var request = new RestRequest(uriResource, Method.POST, DataFormat.Xml);
                request.AddHeader("Authorization", $"DorriliaAuthToken {this._token}");
                request.AddHeader("cache-control", "no-cache");
                // The format is set to JSON before AddBody, so the body is serialized by the
                // Newtonsoft serializer set on the next line.
                request.RequestFormat = DataFormat.Json;
                request.JsonSerializer = new NewtonsoftJsonSerializer();
                request.AddBody(data);

                // The continuation runs only when the post task faults or is cancelled, and its
                // rethrow stays on the background task.
                Task.Run(() => Client.Post(request))
                    .ContinueWith((antecedant) =>
                        {
                            if (antecedant.Exception != null)
                            {
                                throw antecedant.Exception;
                            }
                        }, TaskContinuationOptions.NotOnRanToCompletion);
            }
            catch (Exception)
            {
                //fail silently
            }
        }

        public class Builder
        {
            public string Url { get; set; }
            public string Token { get; set; }

            public Builder SetUrl(string url)
            {
                Url = url;
                return this;
            }

            public Builder SetKey(string key)
            {
                Token = key;
                return this;
            }

            /// <summary>
            /// Rejects a null or whitespace Url or Token with InvalidOperationException; otherwise
            /// it creates a RestClient with Url as its base address.
            /// </summary>
            public QuatavioLoggingClient Build()
            {
                if (string.IsNullOrWhiteSpace(Url))
                {
                    throw new InvalidOperationException($"Cannot Buils a {nameof(QuatavioLoggingClient)} without a valid {nameof(Url)}");
                }
                if (string.IsNullOrWhiteSpace(Token))
                {
                    throw new InvalidOperationException($"Cannot Buils a {nameof(QuatavioLoggingClient)} without a valid {nameof(Token)}");
                }

                return new QuatavioLoggingClient(new RestClient(Url), Token);
            }
        }
    }
}
