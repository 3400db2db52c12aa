/*
 * Wraps an HTTP response and deserializes its body into T the first time Data is read, then caches
 * the result. A non-success status gives default(T) without reading the body. Reading the body
 * blocks on ReadAsStringAsync.
 */
using System.Net.Http;
using Newtonsoft.Json;

namespace Quatavio.Service.Client.Client
{
    public class Response<T>
    {
        private T _returnObject;

        public Response(HttpResponseMessage re)
        {
            ResponseMessage = re;
        }

        public HttpResponseMessage ResponseMessage { get; private set; }

        public T Data
        {
            get
            {
                // A null result, such as a body of "null", is not cached, so the body is read and
                // parsed again on the next access.
                if (_returnObject != null) return _returnObject;

                if (!ResponseMessage.IsSuccessStatusCode) return default(T);
                
                var str = ResponseMessage?.Content.ReadAsStringAsync().Result;
                _returnObject =
                    JsonConvert.DeserializeObject<T>(str,
                        new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore,
                            ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
                        });
                return _returnObject;
            }
        }
    }
}
