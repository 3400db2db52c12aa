/*
 * Holds the validation URL from a validation response's meta object.
 */
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Data.Quatavio.Models
{
    internal class ValidationMeta
    {
        [JsonProperty("validationUrl")]
        public string ValidationUrl { get; set; }
    }
}
