/*
 * Base type for the format objects, one per data type. Each subclass fixes its DataType through
 * the protected constructor. The KnownType list lets DataContract serialization handle those
 * subclasses wherever a DerivedFormat is declared.
 */
using System.Runtime.Serialization;

namespace Quatavio.Service.Client.BModel.DerivedFormats
{
    [DataContract]
    [KnownType(typeof(TextFormat))]
    [KnownType(typeof(BooleanFormat))]
    [KnownType(typeof(DateFormat))]
    [KnownType(typeof(DateTimeFormat))]
    [KnownType(typeof(NoneFormat))]
    [KnownType(typeof(NumberFormat))]
    [KnownType(typeof(EntityFormat))]
    public class DerivedFormat
    {
        protected DerivedFormat(DataType dataType)
        {
            this.dataType = dataType;
        }

        [DataMember(IsRequired = false)] public DataType dataType { get; set; }

        /// <summary>
        /// Compares only the data type, so two NUMBER formats with different decimal places still
        /// count as the same. A null argument gives false.
        /// </summary>
        public bool IsSameDataType(DerivedFormat format)
        {
            if (format == null)
            {
                return false;
            }
            if (this.dataType != format.dataType)
            {
                return false;
            }

            return true;
        }
    }
}
