/*
 * ENTITY format that identifies its hierarchy by a string id. The parameterless constructor leaves
 * HierarchyId null.
 */
using System.Runtime.Serialization;

namespace Quatavio.Service.Client.BModel.DerivedFormats
{
    [DataContract]
    public class EntityIdFormat : EntityFormat
    {
        public EntityIdFormat(string hierarchyId)
        {
            HierarchyId = hierarchyId;
        }

        protected EntityIdFormat()
            : this(null)
        {
        }

        [DataMember(Name = "hierarchyId", IsRequired = false)]
        public string HierarchyId { get; set; }

        /// <summary>
        /// DimensionAid is serialized but neither constructor sets it, so it stays 0 unless
        /// assigned.
        /// </summary>
        [DataMember(Name = "dimensionAid", IsRequired = false)]
        public long DimensionAid { get; set; }
    }
}
