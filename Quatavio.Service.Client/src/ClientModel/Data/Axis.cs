using System.Collections.Generic;
using Newtonsoft.Json;

namespace Quatavio.Service.Client.ClientModel.Data
{
    /// <summary>
    /// Dimension ids for one axis and, at the same index in Members, each dimension's member ids.
    /// </summary>
    public class Axis
    {
        [JsonProperty("dimensions")] public List<string> Dimensions { get; set; }
        [JsonProperty("members")] public List<string[]> Members { get; set; }
    }
}
