/*
 * Lists the ways a number's unit or affix can be displayed. Wherever EnumMember names are
 * honoured, each member except None serialises under its upper-case, underscored value.
 */
using System.Runtime.Serialization;

namespace Dorrilia.Plugins.Data.Quatavio.Models.Formatting.Number
{
    public enum DisplayType
    {
        /// <summary>
        /// None has no EnumMember value, so it keeps its member name.
        /// </summary>
        None,
        [EnumMember(Value = "CURRENCY_CODE")]
        CurrencyCode,
        [EnumMember(Value = "CURRENCY_SYMBOL")]
        CurrencySymbol,
        [EnumMember(Value = "CUSTOM_PREFIX")]
        CustomPrefix,
        [EnumMember(Value = "CUSTOM_SUFFIX")]
        CustomSuffix,
        [EnumMember(Value = "PERCENTAGE_SUFFIX")]
        PercentageSuffix
    }
}
