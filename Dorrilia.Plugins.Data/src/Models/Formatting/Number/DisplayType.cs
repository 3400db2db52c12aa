/*
 * Chooses a number's decoration: currency code or symbol, custom prefix or suffix, or a percent
 * suffix.
 */
namespace Dorrilia.Plugins.Data.Models.Formatting.Number
{
    public enum DisplayType
    {
        None = 0,
        CurrencyCode,
        CurrencySymbol,
        CustomPrefix,
        CustomSuffix,
        PercentageSuffix
    }
}
