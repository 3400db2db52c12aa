/*
 * Property format held as plain strings plus an optional DimensionAid, without the DataType
 * conversion that LineItemFormat applies.
 */
using Quatavio.Service.Client.BModel.DerivedFormats;

namespace Quatavio.Service.Client.BModel
{
    public class Format
    {
        public string DataType { get; set; }

        public string TextType { get; set; }

        public long? DimensionAid { get; set; }
    }
}
