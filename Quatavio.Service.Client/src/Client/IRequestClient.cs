/*
 * Sends requests given as a string with an HTTP method, a cancellation token and optional content,
 * and returns a typed Response<T>. It also holds session state set through SetAuthentication,
 * AddCookie and the common and persistent header members.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;

namespace Quatavio.Service.Client.Client
{
    public interface IRequestClient
    {
        HttpRequestHeaders DefaultRequestHeaders { get; }

        Response<T> Execute<T>(HttpMethod method, string request, CancellationToken token, object content = null);

        bool AddCommonHeader(string key, ICollection<string> values);

        ICollection<string> GetPersistentHeader(string key);

        List<string> PersistantHeaderKeys { get; set; }

        string SessionId();
        void SetAuthentication(string authenticationToken);
        void AddCookie(string name, string value);
        void ClearPersistanceHeader();
    }
}
