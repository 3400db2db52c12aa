/*
 * Posts log events as JSON through a RestSharp client and sends the token in an Authorization
 * header. A single event goes to /log/event and an array goes to /log/events. Each post runs on a
 * background task, so the caller does not wait for the response.
 */
using System;
using System.Threading.Tasks;
using Dorrilia.Plugins.Logging.QuatavioLogAppender.Dto;
using RestSharp;
using RestSharp.Serialization.Json;

namespace Dorrilia.Plugins.Logging.QuatavioLogAppender
{
    public class QuatavioLoggingClient
    {
        private readonly string _token;
        protected IRestClient Client { get; }
        internal string Token => _token;
        /// <summary>
        /// The appender compares this absolute base URI with its configured URL to decide whether
        /// to reuse the client.
        /// </summary>
        internal string Url => Client?.BaseUrl?.AbsoluteUri;

        /// <summary>
        /// Any IRestClient can be passed in here, which is how a different client can be supplied.
        /// </summary>
        internal QuatavioLoggingClient(IRestClient client, string token)
        {
            Client = client;
            this._token = token;
        }

        internal QuatavioLoggingClient(string baseUrl, string token) : this(new RestClient(baseUrl), token)
        {
        }

        public bool CanLog => Client != null;

        internal void Log(LogEvent[] events)
        {
            Post("/log/events", events);
        }

        internal void Log(LogEvent logEvent)
        {
            Post("/log/event", logEvent);
        }

        private void Post<T>(string uriResource, T data)
        {
            try
            {
                var request = new RestRequest(uriResource, Method.POST)
                {
                    RequestFormat = DataFormat.Json,
                    JsonSerializer = new
                        JsonSerializer() //can't use default serializer here until https://github.com/restsharp/RestSharp/issues/1221 is fixed
                };
                request.AddHeader("Authorization", $"DorriliaAuthToken {_token}");
                request.AddHeader("cache-control", "no-cache");

                request.AddJsonBody(data);
                // The continuation runs only when the post faults or is cancelled. Because that
                // happens on another thread, the catch below covers only errors raised while
                // building or starting the request.
                Task.Run(() => Client.Post(request))
                    .ContinueWith(taskResponse =>
                    {
                        if (taskResponse.Exception != null) throw taskResponse.Exception;
                    }, TaskContinuationOptions.NotOnRanToCompletion);
            }
            catch (Exception)
            {
            }
        }
    }
}
