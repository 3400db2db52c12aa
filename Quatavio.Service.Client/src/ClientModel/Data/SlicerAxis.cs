/*
 * Slicer dimensions and a flat member list serialized as "tuple". Both lists start empty, so
 * Query.AddSlicer can append without null checks.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Quatavio.Service.Client.ClientModel.Data
{
    public class SlicerAxis
    {
        public SlicerAxis()
        {
            Dimensions = new List<string>();
            Members = new List<string>();
        }

        [JsonProperty("dimensions")] public List<string> Dimensions { get; set; }

        [JsonProperty("tuple")] public List<string> Members { get; set; }
    }
}
