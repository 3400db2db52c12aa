/*
 * Deep-copies a value through a Newtonsoft.Json round trip, so only serialized members survive.
 */
using Newtonsoft.Json;

namespace Dorrilia.Integrations.Common.Extensions
{
    public static class CloneHelper
    {
        public static T Clone<T>(this T objectToClone)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(objectToClone));
        }
    }
}
