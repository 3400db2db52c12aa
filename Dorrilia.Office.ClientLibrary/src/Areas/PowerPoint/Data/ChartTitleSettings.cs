/*
 * Copies each formatting value once, in the constructor, from the interop ChartTitle into get-only
 * properties, so later edits to the title leave the snapshot unchanged and nothing here writes
 * back to the title. Font and shadow values come from Format.TextFrame2, and fill colours and fill
 * type from Format.Fill. Border and interior values come from the title's Border and Interior
 * objects and are kept as the untyped object values those return. CellTemplate, defined alongside,
 * identifies a text-template cell by the entity ids of its row and column and holds a fallback
 * value.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Office.Core;

namespace Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data
{
    /// <summary>
    /// A chart title's look, read before the title is recreated so it can be put back.
    /// </summary>
    public class ChartTitleSettings
    {
        public ChartTitleSettings(Microsoft.Office.Interop.PowerPoint.ChartTitle chartTitle)
        {
            // Fetches the font object once and reuses it for every font and shadow read below.
            var font = chartTitle.Format.TextFrame2.TextRange.Font;
            TitleFillBackgroundColour = chartTitle.Format.Fill.BackColor.RGB;
            TitleFillForegroundColour = chartTitle.Format.Fill.ForeColor.RGB;
            TitleTextFont = font.Name;
            TitleTextBold = font.Bold;
            TitleTextItalic = font.Italic;
            TitleTextFontColour = font.Fill.ForeColor.RGB;
            TitleTextBackgroundColour = font.Fill.BackColor.RGB;
            TitleTextUnderlineStyle = font.UnderlineStyle;
            TitleTextUnderlineColour = font.UnderlineColor.RGB;
            TitleTextSpacing = font.Spacing;
            TitleTextFontSize = font.Size;
            // Shadow settings are read from the text font's shadow, not from the title shape.
            ShadowVisible = font.Shadow.Visible;
            ShadowSize = font.Shadow.Size;
            ShadowTransparency = font.Shadow.Transparency;
            ShadowOffsetX = font.Shadow.OffsetX;
            ShadowOffsetY = font.Shadow.OffsetY;
            // Border and Interior members are typed object in the interop, so their values are
            // stored boxed, exactly as returned.
            TitleBorderWeight = chartTitle.Border.Weight;
            TitleBorderLineStyle = chartTitle.Border.LineStyle;
            TitleBorderColour = chartTitle.Border.Color;
            // The fill type comes from Format.Fill, unlike the other interior values, which come
            // from Interior.
            InteriorFillType = chartTitle.Format.Fill.Type;
            InteriorColourIndex = chartTitle.Interior.ColorIndex;
            InteriorColour = chartTitle.Interior.Color;
            InteriorPatternColourIndex = chartTitle.Interior.PatternColorIndex;
            InteriorPatternColour = chartTitle.Interior.PatternColor;
            InteriorPattern = chartTitle.Interior.Pattern;
            TitleTextDoubleStrikethrough = font.DoubleStrikeThrough;
            TitleTextStrikethrough = font.StrikeThrough;
            TitleTextSuperscript = font.Superscript;
            TitleTextSubscript = font.Subscript;
            // Smallcaps, Allcaps and Equalize are the interop members' own spellings.
            FontSmallCaps = font.Smallcaps;
            FontAllCaps = font.Allcaps;
            FontEqualizeCharacterHeight = font.Equalize;
            FontBaselineOffset = font.BaselineOffset;
        }

        /// <summary>
        /// Colours are stored as the RGB integers the Office colour objects return.
        /// </summary>
        public int TitleFillBackgroundColour { get; }
        public int TitleFillForegroundColour { get; }
        public string TitleTextFont { get; }
        public MsoTriState TitleTextBold { get; }
        public MsoTriState TitleTextItalic { get; }
        public int TitleTextFontColour { get; }
        public int TitleTextBackgroundColour { get; }
        public MsoTextUnderlineType TitleTextUnderlineStyle { get; }
        public int TitleTextUnderlineColour { get; }
        public float TitleTextSpacing { get; }
        public float TitleTextFontSize { get; }
        public MsoTriState ShadowVisible { get; }
        public float ShadowSize { get; }
        public float ShadowTransparency { get; }
        public float ShadowOffsetX { get; }
        public float ShadowOffsetY { get; }
        public object TitleBorderWeight { get; }
        public object TitleBorderLineStyle { get; }
        public object TitleBorderColour { get; }
        public MsoFillType InteriorFillType { get; }
        public object InteriorColourIndex { get; }
        public object InteriorColour { get; }
        public object InteriorPatternColourIndex { get; }
        public object InteriorPatternColour { get; }
        public object InteriorPattern { get; }
        public MsoTriState TitleTextDoubleStrikethrough { get; }
        public MsoTriState TitleTextStrikethrough { get; }
        public MsoTriState TitleTextSuperscript { get; }
        public MsoTriState TitleTextSubscript { get; }
        public MsoTriState FontSmallCaps { get; }
        public MsoTriState FontAllCaps { get; }
        public MsoTriState FontEqualizeCharacterHeight { get; }
        public float FontBaselineOffset { get; }
    }

    /// <summary>A data cell referenced from a text template: found by its row and column entity ids.</summary>
    public class CellTemplate
    {
        /// <summary>
        /// Initialised empty so callers can add ids without creating the lists; for example, a cell
        /// under row entity 5 and column entity 9 holds [5] and [9].
        /// </summary>
        public List<long> RowEntityLongIds { get; set; } = new List<long>();
        public List<long> ColumnEntityLongIds { get; set; } = new List<long>();
        /// <summary>Shown when the cell is no longer in the view.</summary>
        public string DefaultValue { get; set; }
    }
}
