/*
 * Lets RestSharp serialize request bodies and deserialize responses with JSON.NET through a single
 * shared instance. Null values are skipped in both directions.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Deserializers;
using RestSharp.Serializers;

namespace Dorrilia.Plugins.Data.Quatavio.Serialisation {
    [ExcludeFromCodeCoverage]
    public class NewtonsoftJsonSerializer : ISerializer, IDeserializer {
        private NewtonsoftJsonSerializer() { }
        public static readonly NewtonsoftJsonSerializer Instance = new NewtonsoftJsonSerializer();
        private static JsonSerializerSettings Settings = new JsonSerializerSettings {
            NullValueHandling = NullValueHandling.Ignore,
        };

        #region Implementation of ISerializer

        /// <summary>
        /// The content type is fixed, and assigning it throws.
        /// </summary>
        public string ContentType {
            get { return "application/json"; }
            set { throw new System.NotImplementedException(); }
        }

        public string DateFormat { get; set; }

        public string Namespace { get; set; }

        public string RootElement { get; set; }

        public string Serialize(object obj) {
            return JsonConvert.SerializeObject(obj, Settings);
        }

        #endregion

        #region Implementation of IDeserializer

        /// <summary>
        /// Parses the raw response text, so attributes and converters on T apply; DateFormat,
        /// Namespace and RootElement are not used by this class.
        /// </summary>
        public T Deserialize<T>(IRestResponse response) {
            return JsonConvert.DeserializeObject<T>(response.Content, Settings);
        }
        #endregion
    }
}
