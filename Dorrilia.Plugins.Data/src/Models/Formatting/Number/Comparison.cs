/*
 * Marks a number as good, bad or neutral; None is the zero default.
 */
namespace Dorrilia.Plugins.Data.Models.Formatting.Number
{
    public enum Comparison
    {
        None = 0,
        Good,
        Bad,
        Neutral
    }
}
