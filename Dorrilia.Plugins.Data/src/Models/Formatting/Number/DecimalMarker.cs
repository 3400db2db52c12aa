/*
 * Picks the decimal separator, comma or dot; None is the zero default.
 */
namespace Dorrilia.Plugins.Data.Models.Formatting.Number
{
    public enum DecimalMarker
    {
        None = 0,
        Comma,
        Dot
    }
}
