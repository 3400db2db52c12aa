/*
 * JSON.NET converter that fills an object's properties from paths into a JSON object, so nested
 * values can land on flat properties. CanConvert returns false, so it takes effect only where it
 * is attached explicitly, and writing is not supported.
 */
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dorrilia.Plugins.Data.Quatavio.Serialisation {
    /// <summary>
    /// Helps to nested properties in JSON data to specified type
    /// </summary>
    public class JsonPathConverter : JsonConverter {
        public override object ReadJson(JsonReader reader,
                                        Type objectType,
                                        object existingValue,
                                        JsonSerializer serializer) {
            // The target type needs a public parameterless constructor for
            // Activator.CreateInstance. Each readable and writable property is looked up by its
            // JsonProperty name, used as a JSONPath, or else by its own name. Example:
            // [JsonProperty("owner.name")] reads {"owner":{"name":"x"}} as "x". Missing or null
            // tokens leave the property at its default.
            var response = JObject.Load(reader);
            var result = Activator.CreateInstance(objectType);

            foreach(var property in objectType.GetProperties()
                                              .Where(p => p.CanRead && p.CanWrite)) {
                var attribute = property.GetCustomAttributes(true)
                                        .OfType<JsonPropertyAttribute>()
                                        .FirstOrDefault();

                var jsonPath = attribute != null ? attribute.PropertyName : property.Name;
                var token = response.SelectToken(jsonPath);

                if(token != null && token.Type != JTokenType.Null) {
                    var value = token.ToObject(property.PropertyType, serializer);

                    property.SetValue(result, value, null);
                }
            }

            return result;
        }

        public override bool CanConvert(Type objectType) {
            return false;
        }

        public override bool CanWrite { get { return false; } }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            throw new NotImplementedException();
        }
    }
}
