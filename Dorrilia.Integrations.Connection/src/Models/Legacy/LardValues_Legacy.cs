using System.Collections.Generic;
using System.Linq;

using Dorrilia.CoreLib.Hashing;

using Newtonsoft.Json;
// ReSharper disable UnusedAutoPropertyAccessor.Local

namespace Dorrilia.Integrations.Connection.Models.Legacy
{
    /// <summary>
    /// DO NOT change this class without creating a new version
    /// This is a legacy snapshot of the LardValues class which we used to serialize it until V1.0
    /// </summary>
    public class LardValues_Legacy
    {
        /// <summary>
        /// Json.NET calls this constructor and passes the JSON "data" array in as the parameter.
        /// </summary>
        [JsonConstructor]
        public LardValues_Legacy(IEnumerable<(long[] Set, (byte type, object value) data)> data)
        {
            Data = data;
        }

        /// <summary>
        /// Select is lazy, so the source dictionary is read only when Data is enumerated.
        /// </summary>
        public LardValues_Legacy(IDictionary<SeedFactorHash<long>, (byte type, object value)> data)
        {
            Data = data.Select(x => (x.Key.Set.ToArray(), x.Value));
        }

        [JsonProperty("data")]
        public IEnumerable<(long[] Set, (byte type, object value) data)> Data { get; set; }
    }
}
