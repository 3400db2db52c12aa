using System.Collections.Generic;
using System.Linq;

using Dorrilia.CoreLib.Hashing;

using Newtonsoft.Json;
// ReSharper disable UnusedAutoPropertyAccessor.Local

namespace Dorrilia.Integrations.Connection.Models.V1_0
{
    /// <summary>
    /// DO NOT change this class without creating a new version
    /// This is a version 1.0 snapshot of the LardValues class which we used to serialize it V1.0
    /// </summary>
    public class LardValues_V1_0
    {
        /// <summary>
        /// Json.NET binds the JSON "data" array to this constructor's parameter by name.
        /// </summary>
        [JsonConstructor]
        public LardValues_V1_0(IEnumerable<(long[] Set, (byte type, object value) data)> data)
        {
            Data = data;
        }

        /// <summary>
        /// Flattens each hash key to its member array; Select is lazy, so the dictionary is read
        /// only when Data is enumerated.
        /// </summary>
        public LardValues_V1_0(IDictionary<SeedFactorHash<long>, (byte type, object value)> data)
        {
            Data = data.Select(x => (x.Key.Set.ToArray(), x.Value));
        }

        [JsonProperty("data")]
        public IEnumerable<(long[] Set, (byte type, object value) data)> Data { get; set; }
    }
}
