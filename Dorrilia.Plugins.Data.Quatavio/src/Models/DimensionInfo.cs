/*
 * Maps the JSON fields id, version, name and memberCount onto the shared dimension summary model,
 * with each property overridden only to carry its Newtonsoft.Json name and forwarding to the base
 * property.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Data.Quatavio.Models
{
    /// <inheritdoc />
    [ExcludeFromCodeCoverage]
    public class DimensionInfo : Dorrilia.Plugins.Data.Models.DimensionInfo
    {
        /// <inheritdoc />
        [JsonProperty("id")] public override long ID { get => base.ID; set => base.ID = value; }

        /// <inheritdoc />
        [JsonProperty("version")]
        public override Guid Version { get => base.Version; set => base.Version = value; }

        /// <inheritdoc />
        [JsonProperty("name")]
        public override string Name { get => base.Name; set => base.Name = value; }

        /// <inheritdoc />
        [JsonProperty("memberCount")]
        public override int MemberCount { get => base.MemberCount; set => base.MemberCount = value; }

        /// <summary>
        /// Newtonsoft.Json uses this public parameterless constructor when deserialising, then
        /// fills each property by its JSON name.
        /// </summary>
        public DimensionInfo() { }

        /// <summary>
        /// Assigns through the overridden properties, so each value is stored by the base model's
        /// setters.
        /// </summary>
        public DimensionInfo(long id, Guid version, string name, int memberCount)
        {
            ID = id;
            Version = version;
            Name = name;
            MemberCount = memberCount;
        }
    }
}
