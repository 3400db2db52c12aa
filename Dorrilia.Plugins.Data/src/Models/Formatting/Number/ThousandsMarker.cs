/*
 * Picks the digit-group separator, comma, dot or space; None is zero.
 */
namespace Dorrilia.Plugins.Data.Models.Formatting.Number
{
    public enum ThousandsMarker
    {
        None = 0,
        Comma,
        Dot,
        Space
    }
}
