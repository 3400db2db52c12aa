using Dorrilia.Integrations.Connection.Persistence;

using Newtonsoft.Json;

namespace Dorrilia.Integrations.Connection.Models.Legacy
{
    /// <summary>
    /// DO NOT change this class without creating a new version
    /// This is a legacy snapshot of the JsonSettings class which we used to serialize it until V1.0
    /// </summary>
    internal class JsonSettings_Legacy : JsonSerializerSettings
    {
        /// <summary>
        /// Identical to JsonSettings_V1_0 by design; both must keep the converters the data was
        /// written with.
        /// </summary>
        public JsonSettings_Legacy()
        {
            Converters.Add(new PageConnectionGroupConverter());
            Converters.Add(new GroupingConverter());
            Converters.Add(new TupleConverter());
            Formatting = Formatting.Indented;
        }
    }
}
