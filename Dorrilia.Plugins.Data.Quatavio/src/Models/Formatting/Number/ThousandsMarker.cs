/*
 * Thousands separator options. Only Dot has an EnumMember name, FULL_STOP, the same as in
 * DecimalMarker.
 */
using System.Runtime.Serialization;

namespace Dorrilia.Plugins.Data.Quatavio.Models.Formatting.Number
{
    public enum ThousandsMarker
    {
        None,
        Comma,
        [EnumMember(Value = "FULL_STOP")]
        Dot,
        Space
    }
}
