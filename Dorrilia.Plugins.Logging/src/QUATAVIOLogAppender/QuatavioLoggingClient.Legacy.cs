/*
 * Posts log records as JSON to the configured base URL, one at a time or as a batch, sending the
 * key in an Authorization header. The Builder checks that URL and key are both set before creating
 * the RestSharp client.
 */
using System;
using System.Threading.Tasks;
using RestSharp;
using RestSharp.Serializers.Newtonsoft.Json;

namespace Dorrilia.Plugins.Logging.QUATAVIOLogAppender
{
  public class QuatavioLoggingClient
  {
    private readonly string _token;
    protected IRestClient Client { get; }
    internal string Token { get { return _token; } }

    internal QuatavioLoggingClient(IRestClient client, string token)
    {
      this.Client = client;
      this._token = token;
    }

    public bool CanLog => this.Client != null;

    internal void Log(DTO.LogEvent[] events) => Post("/log/events", events);
    internal void Log(DTO.LogEvent logEvent) => Post("/log/event", logEvent);

    private void Post<T>(string uriResource, T data)
    {
      try
      {
        var restRequest = new RestRequest(uriResource, Method.POST);
        restRequest.AddHeader("Authorization", $"DorriliaAuthToken {this._token}");
        restRequest.AddHeader("cache-control", "no-cache");
        restRequest.RequestFormat = DataFormat.Json;
        restRequest.JsonSerializer = new NewtonsoftJsonSerializer();
        restRequest.AddJsonBody(data);
        // The request runs on a background task and Post returns without waiting, so the catch
        // covers only building and scheduling the request. The continuation runs only when the
        // task faults or is cancelled. An exception it throws stays on the continuation's own task
        // and never reaches the caller.
        Task.Run(() => Client.Post(restRequest))
          .ContinueWith(antecedant =>
          {
            
            if (antecedant.Exception != null)
              throw antecedant.Exception;
          }, TaskContinuationOptions.NotOnRanToCompletion);
      }
      catch (Exception)
      {
        //It is a symptom of logging code that if logging drops out, boundabout error reporting isn't very effective.
      }
    }

    public class Builder
    {
      public string Url { get; set; }
      public string Token { get; set; }

      public Builder SetUrl(string url)
      {
        this.Url = url;
        return this;
      }
      public Builder SetKey(string key)
      {
        this.Token = key;
        return this;
      }
      public QuatavioLoggingClient Build()
      {
        // Each check rejects a null, empty or whitespace value with InvalidOperationException, so
        // a built client always has a URL and token.
        if (string.IsNullOrWhiteSpace(this.Url)) throw new InvalidOperationException($@"Cannot Buils a {nameof(QuatavioLoggingClient)} without a valid {nameof(Url)}");
        if (string.IsNullOrWhiteSpace(this.Token)) throw new InvalidOperationException($@"Cannot Buils a {nameof(QuatavioLoggingClient)} without a valid {nameof(Token)}");
        return new QuatavioLoggingClient(new RestClient(Url), Token);
      }
    }
  }
}
