using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace JsonNet.PrivateSettersContractResolvers
{
    /// <summary>
    /// Lets Json.NET fill properties whose setter is private (the states keep theirs private).
    /// </summary>
    public class PrivateSetterContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            if (!property.Writable && member.IsPropertyWithSetter())
            {
                property.Writable = true;
            }
            return property;
        }
    }
}
