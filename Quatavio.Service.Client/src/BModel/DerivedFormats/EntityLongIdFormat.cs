/*
 * ENTITY format that identifies its hierarchy entity by a long id; LineItemFormat builds it from
 * its DimensionAid. The parameterless constructor uses -1 as the id.
 */
using System.Runtime.Serialization;

namespace Quatavio.Service.Client.BModel.DerivedFormats
{
    [DataContract]
    public class EntityLongIdFormat : EntityFormat
    {
        public EntityLongIdFormat(long hierarchyEntityLongId)
        {
            HierarchyEntityLongId = hierarchyEntityLongId;
        }

        protected EntityLongIdFormat()
            : this(-1)
        {
        }

        [DataMember(Name = "hierarchyEntityLongId", IsRequired = false)]
        public long HierarchyEntityLongId { get; set; }
    }
}
