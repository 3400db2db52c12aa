/*
 * Converts between JSON numbers holding milliseconds since the Unix epoch and DateTime values.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dorrilia.Plugins.Data.Quatavio.Serialisation {
    /// <summary>
    /// Helps to convert a Unix epoch date value to <c>DateTime</c>
    /// </summary>
    public class UnixTimestampConverter : DateTimeConverterBase {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            if(writer == null) throw new ArgumentNullException(nameof(writer));

            // Null or non-DateTime values are written as JSON null. Any other value is converted
            // to UTC first, so a local time is shifted before the epoch is subtracted.
            if((value as DateTime?) == null) {
                writer.WriteNull();

                return;
            }

            writer.WriteValue(((DateTime) value).ToUniversalTime()
                                        .Subtract(Epoch)
                                        .TotalMilliseconds);
        }

        public override object ReadJson(JsonReader reader,
                                        Type objectType,
                                        object existingValue,
                                        JsonSerializer serializer) {
            if(reader == null) throw new ArgumentNullException(nameof(reader));

            // A JSON null gives null. Otherwise the number is converted to whole milliseconds,
            // added to the UTC epoch and returned as local time. Example: 86400000 is one day
            // after the epoch, shown in the machine's time zone.
            if(reader.Value == null) {
                return null;
            }

            var millisecondsSinceEpoch = Convert.ToInt64(reader.Value);
            var dateTimeOffset = Epoch.AddMilliseconds(millisecondsSinceEpoch);

            return dateTimeOffset.ToLocalTime();
        }
    }
}
