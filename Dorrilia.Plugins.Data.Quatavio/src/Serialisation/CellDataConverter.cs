/*
 * JSON.NET converter that reads a cell sent as a positional array into CellData, and cannot write.
 * Element 0 is the index, element 1 the writable flag, and an optional element 2 the raw value.
 * CanConvert matches CellData only.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Dorrilia.Plugins.Data.Quatavio.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dorrilia.Plugins.Data.Quatavio.Serialisation {
    /// <summary>
    /// Helps to convert JSON array to  <c>CellData</c>
    /// </summary>
    public class CellDataConverter : JsonConverter {
        [SuppressMessage("Microsoft.Performance",
                         "CA1822:MarkMembersAsStatic",
                         Justification = "Inherited member")]
        [ExcludeFromCodeCoverage]
        public override bool CanRead { get { return true; } }

        [SuppressMessage("Microsoft.Performance",
                         "CA1822:MarkMembersAsStatic",
                         Justification = "Inherited member")]
        [ExcludeFromCodeCoverage]
        public override bool CanWrite { get { return false; } }

        public override bool CanConvert(Type objectType) {
            if(objectType == null) throw new ArgumentNullException(nameof(objectType));

            return objectType == typeof(CellData);
        }

        /// <summary>
        /// A null token gives null, and an existing CellData is filled in place instead of a new
        /// one being created. Example: [12, true, "x"] sets Index 12, IsWritable true and Value
        /// "x", while [12, false] leaves Value as it was.
        /// </summary>
        public override object ReadJson(JsonReader reader,
                                        Type objectType,
                                        object existingValue,
                                        JsonSerializer serializer) {
            if(reader == null) throw new ArgumentNullException(nameof(reader));

            if(reader.TokenType == JsonToken.Null) {
                return null;
            }

            var values = JArray.Load(reader);
            var data = existingValue as CellData ?? new CellData();

            data.Index = values.ElementAtOrDefault(0)
                               .Value<long>();

            data.IsWritable = values.ElementAtOrDefault(1)
                                    .Value<bool>();

            if(values.Count > 2) {
                // The third element must be a primitive token because it is cast to JValue; its
                // CLR value (string, long, double, bool or null) is stored as is.
                data.Value = ((JValue) values.ElementAtOrDefault(2)).Value;
            }

            return data;
        }

        [ExcludeFromCodeCoverage]
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            throw new NotImplementedException();
        }
    }
}
