/*
 * Holds shared currency sign strings and the DataOrientation enum, whose first member, Unknown, is
 * its default value.
 */
namespace Dorrilia.Office.Utilities
{
    public static class Constants
    {
        // Constants for currency sign conversions.
        public const string DOLLAR_SIGN = "$";
        public const string POUND_SIGN = "£";
        public const string YUAN_YEN_SIGN = "¥";
        public const string EURO_SIGN = "€";
    }

    public enum DataOrientation
    {
        Unknown,
        Page,
        Row,
        Column
    }
}
