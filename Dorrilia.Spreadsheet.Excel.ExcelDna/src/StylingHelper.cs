/*
 * Converts System.Drawing colours, ContentAlignment values and a CellStyle into Excel's numeric
 * codes. The three Get...Arguments methods build positional argument arrays in the order noted
 * above each one, and they call the single-value converters for their entries.
 */
using System;
using System.Drawing;
using System.Reflection;
using Dorrilia.CoreLib;
using Dorrilia.Spreadsheet.Cell.Styling;

namespace Dorrilia.Spreadsheet.Excel.ExcelDna
{
    public static class StylingHelper
    {
        /// <summary>
        /// Only eight basic colours map to palette indices 1 to 8, and anything else returns 1, the
        /// same as black. Color equality also compares named-colour state, so
        /// Color.FromArgb(255,0,0) does not match Color.Red and gives 1.
        /// </summary>
        public static int GetExcelColour(this Color colour)
        {
            if (colour == Color.Black)
                return 1;
            if (colour == Color.White)
                return 2;
            if (colour == Color.Red)
                return 3;
            if (colour == Color.Green)
                return 4;
            if (colour == Color.Blue)
                return 5;
            if (colour == Color.Yellow)
                return 6;
            if (colour == Color.Magenta)
                return 7;
            if (colour == Color.Cyan)
                return 8;
            return 1;
        }

        /// <summary>
        /// Left, centre and right give 2, 3 and 4, so MiddleRight gives 4. Any unlisted value
        /// returns Missing.Value, which leaves that argument omitted.
        /// </summary>
        public static Object GetHorizontalAlignment(this ContentAlignment contentAlignment)
        {
            switch (contentAlignment)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.BottomLeft:
                    return 2;
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    return 3;
                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    return 4;
                default:
                    return Missing.Value;
            }
        }

        /// <summary>
        /// Top, middle and bottom give 1, 2 and 3, so MiddleRight gives 2 here. Together with the
        /// horizontal code, MiddleRight becomes the pair (4, 2).
        /// </summary>
        public static Object GetVerticalAlignment(this ContentAlignment contentAlignment)
        {
            switch (contentAlignment)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.TopCenter:
                case ContentAlignment.TopRight:
                    return 1;
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.MiddleRight:
                    return 2;
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    return 3;
                default:
                    return Missing.Value;
            }
        }

        // Font Name:, Style:, Size:, Strikethrough:, Subscript:, Superscript:, OutlineFont:, Shadow:, Underline:, FontColour:
        public static Object[] GetFontPropertiesArguments(this CellStyle style)
        {
            // A style value of zero sends null instead of style text. Otherwise the flags are
            // passed through ToStringValue with a space separator. The four nulls fill the
            // subscript, superscript, outline and shadow slots. An unmatched font colour becomes
            // 1.
            return new Object[]
            {
                style.Font.FontFamily.Name,
                (int)style.Font.Style == 0 ? null : style.Font.Style.ToStringValue(" "),
                style.Font.SizeInPoints,
                style.Font.Strikeout,
                null, null, null, null,
                style.Font.Underline,
                style.FontColour.GetExcelColour()
            };
        }

        // Outline, Line Left Style:, Line Right Style:, Line Top Style:, Line Bottom Style:
        public static Object[] GetBorderArguments(this CellStyle style)
        {
            // The leading 0 fills the outline slot. Each border value is cast to int as it stands,
            // so its numeric value must already be the code expected at that position.
            return new Object[]
            {
                0,
                (int)style.BorderLeft,
                (int)style.BorderRight,
                (int)style.BorderTop,
                (int)style.BorderBottom
            };
        }

        // Horizontal style, Wrap Text, Vertical Align, Orientation, Justify flag, Indent
        public static Object[] GetAlignmentArguments(this CellStyle style)
        {
            // Orientation is fixed at 0 and the justify flag at true. Either alignment entry may
            // be Missing.Value when TextAlignment falls outside the nine listed cases.
            return new Object[]
            {
                style.TextAlignment.GetHorizontalAlignment(),
                style.IsTextWrapped,
                style.TextAlignment.GetVerticalAlignment(),
                0,
                true,
                style.TextIndent
            };
        }
    }
}
