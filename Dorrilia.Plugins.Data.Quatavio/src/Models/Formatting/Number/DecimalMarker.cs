/*
 * Decimal separator options. Where EnumMember names are honoured, Dot is written as FULL_STOP and
 * the other members keep their own names.
 */
using System.Runtime.Serialization;

namespace Dorrilia.Plugins.Data.Quatavio.Models.Formatting.Number
{
    public enum DecimalMarker
    {
        None,
        Comma,
        [EnumMember(Value = "FULL_STOP")]
        Dot
    }
}
