using Dorrilia.Integrations.Connection.Persistence;

using Newtonsoft.Json;

namespace Dorrilia.Integrations.Connection.Models.V1_0
{
    /// <summary>
    /// DO NOT change this class without creating a new version
    /// This is a version 1.0 snapshot of the JsonSettings class which we used to serialize it V1.0
    /// </summary>
    internal class JsonSettings_V1_0 : JsonSerializerSettings
    {
        /// <summary>
        /// Converter set and indented formatting must stay the same as when V1.0 data was written.
        /// </summary>
        public JsonSettings_V1_0()
        {
            Converters.Add(new PageConnectionGroupConverter());
            Converters.Add(new GroupingConverter());
            Converters.Add(new TupleConverter());
            Formatting = Formatting.Indented;
        }
    }
}
