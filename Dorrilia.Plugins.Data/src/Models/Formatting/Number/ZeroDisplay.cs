/*
 * Sets whether a zero value shows as zero, a hyphen or blank.
 */
namespace Dorrilia.Plugins.Data.Models.Formatting.Number
{
    public enum ZeroDisplay
    {
        None = 0,
        Zero,
        Hyphen,
        Blank
    }
}
