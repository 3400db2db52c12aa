/*
 * Intermediate ENTITY format with a protected constructor, extended by the id-based entity
 * formats.
 */
using System.Runtime.Serialization;

namespace Quatavio.Service.Client.BModel.DerivedFormats
{
    [DataContract]
    public class EntityFormat : DerivedFormat
    {
        protected EntityFormat()
            : base(DataType.ENTITY)
        {
        }
    }
}
