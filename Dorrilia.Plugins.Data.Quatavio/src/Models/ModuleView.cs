/*
 * Adds JSON names to a module view's ID and Name; unlike the sibling models, these are
 * auto-properties with their own storage rather than forwarding to base.
 */
using Dorrilia.Plugins.Data.Models;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Data.Quatavio.Models
{
    public class ModuleView : Data.Models.ModuleView
    {
        [JsonProperty("id")]
        public override long ID { get; set; }

        [JsonProperty("name")]
        public override string Name { get; set; }
    }
}
