/*
 * Shows negative numbers with a minus sign or parentheses; None is zero.
 */
namespace Dorrilia.Plugins.Data.Models.Formatting.Number
{
    public enum NegativeMarker
    {
        None = 0,
        Minus_Sign,
        Parentheses
    }
}
