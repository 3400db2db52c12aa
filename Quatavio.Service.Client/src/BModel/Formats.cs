/*
 * Enumerations used by the format classes for separators, negative notation, units, zero display,
 * periods and text kinds. Enums marked with StringEnumConverter are written by Json.NET as their
 * names, or as the EnumMember value where one is set. So FullStop travels as "FULL_STOP", while
 * Comma travels as "Comma".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Quatavio.Service.Client.BModel
{
    /// <summary>
    /// This enum, like PeriodType and ZeroFormat, carries no converter attribute. Unless the
    /// serializer settings add one, Json.NET writes its numeric value, so reordering its members
    /// would change what is stored.
    /// </summary>
    public enum ComparisonFavourability
    {
        Good,
        Bad,
        Neutral
    }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum DecimalSeparator
    {
        [EnumMember(Value = "FULL_STOP")]
        FullStop,
        Comma,
    }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum GroupingSeparator
    {
        [EnumMember(Value = "FULL_STOP")]
        FullStop,
        Comma,
        Space,
        None
    }

    public enum PeriodType
    {
        Week,
        Month,
        Quarter,
        Half_Year,
        Year,
        // Older period names Dorrilia.Addins.Excel reads: None leaves the value as is, Date is a full date.
        None,
        Date
    }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum NegativeNumberNotation
    {
        [EnumMember(Value = "MINUS_SIGN")]
        MinusSign,
        Parentheses,
    }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum UnitsDisplayType
    {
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

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum UnitsType
    {
        None,
        Currency,
        Custom,
        Percentage,
        /// <summary>
        /// Only this member of UnitsType has an EnumMember value, so it travels as "MULTI_CURRENCY"
        /// while the others keep their plain names.
        /// </summary>
        [EnumMember(Value = "MULTI_CURRENCY")]
        MultiCurrency
    }

    public enum ZeroFormat
    {
        Zero,
        Blank,
        Hyphen
    }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum TextType
    {
        /// <summary>
        /// General is the value TextFormat falls back to in its protected constructor.
        /// </summary>
        General,
        Text,

        [EnumMember(Value = "DRILLTHRU_URI")]        
        DrillthruUri,

        [EnumMember(Value = "EMAIL_ADDRESS")]
        EmailAddress,

        [EnumMember(Value = "HELP_URI")]        
        HelpUri,

        Link,

        Email,

        // Text kinds Dorrilia.Addins.Excel leaves as they are (not turned into links).
        Formula,
        Color,
        Image
    }
}
