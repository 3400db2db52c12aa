/*
 * Immutable cell appearance value holding the font, font colour, four border line styles, indent,
 * wrapping, alignment and an optional width and height. A style is built either from every value
 * or by copying a prototype and replacing only the arguments given. Styles compare by value
 * through Equals and the == and != operators. A null font falls back to Default's font on read, so
 * a default(CellStyle) still reports Calibri 11.
 */
using Dorrilia.CoreLib.Hashing;
using System;
using System.Drawing;

namespace Dorrilia.Spreadsheet.Cell.Styling
{
	public struct CellStyle : IEquatable<CellStyle>
	{
		public const int Auto = -1;
		public const int Hidden = -1;

		/// <summary>
		/// Calibri 11, black, no borders, no indent, no wrapping, bottom-left alignment and no
		/// width or height.
		/// </summary>
		public static readonly CellStyle Default = new CellStyle(new Font("Calibri", 11F), Color.Black, BorderLineStyle.None, BorderLineStyle.None, BorderLineStyle.None, BorderLineStyle.None, 0, false, ContentAlignment.BottomLeft, null, null);

		/// <summary>
		/// Static and assignable, so a change here is seen by every reader in the process.
		/// </summary>
		public static Color ColorWritable = Color.Blue;
		public static Color ColorNonWritable = Color.Black;
			
		private readonly Font font;

		public static bool operator ==(CellStyle style1, CellStyle style2)
			=> style1.Equals(style2);

		public static bool operator !=(CellStyle style1, CellStyle style2)
			=> !style1.Equals(style2);

		public CellStyle(Font font, Color fontColour, BorderLineStyle borderTop, BorderLineStyle borderRight, BorderLineStyle borderBottom, BorderLineStyle borderLeft, int textIndent, bool isTextWrapped, ContentAlignment textAlignment, int? width, int? height)
		{
			this.font = font;
			FontColour = fontColour;
			BorderTop = borderTop;
			BorderRight = borderRight;
			BorderBottom = borderBottom;
			BorderLeft = borderLeft;
			TextIndent = textIndent;
			IsTextWrapped = isTextWrapped;
			TextAlignment = textAlignment;
			Width = width;
			Height = height;
		}

		/// <summary>
		/// A null argument keeps the prototype's value, so this constructor cannot reset Width or
		/// Height to null; e.g. new CellStyle(Default, textIndent: 2) gives Default with indent 2.
		/// </summary>
		public CellStyle(CellStyle prototype, Font font = null, Color? fontColour = null, BorderLineStyle? borderTop = null, BorderLineStyle? borderRight = null, BorderLineStyle? borderBottom = null, BorderLineStyle? borderLeft = null, int? textIndent = null, bool? isTextWrapped = null, ContentAlignment? textAlignment = null, int? width = null, int? height = null)
		{
			this.font = font ?? prototype.font;
			FontColour = fontColour ?? prototype.FontColour;
			BorderTop = borderTop ?? prototype.BorderTop;
			BorderRight = borderRight ?? prototype.BorderRight;
			BorderBottom = borderBottom ?? prototype.BorderBottom;
			BorderLeft = borderLeft ?? prototype.BorderLeft;
			TextIndent = textIndent ?? prototype.TextIndent;
			IsTextWrapped = isTextWrapped ?? prototype.IsTextWrapped;
			TextAlignment = textAlignment ?? prototype.TextAlignment;
			Width = width ?? prototype.Width;
			Height = height ?? prototype.Height;
		}
		
		/// <summary>
		/// The same copy under the parameter names of the other version (Dorrilia.Plugins.Business's CellStyling).
		/// </summary>
		public CellStyle(CellStyle prototype, Font font, Color? color, BorderLineStyle? leftBorder, BorderLineStyle? topBorder, BorderLineStyle? rightBorder, BorderLineStyle? bottomBorder, int? leftIndentation = null, bool? wrapping = null, ContentAlignment? contentAlignment = null)
			: this(prototype, font, color, topBorder, rightBorder, bottomBorder, leftBorder, leftIndentation, wrapping, contentAlignment, null, null)
		{
		}

		/// <summary>
		/// Default's own font is non-null, so this fallback ends after one step.
		/// </summary>
		public Font Font => font ?? Default.Font;

        public Color FontColour { get; }
        
        public BorderLineStyle BorderTop { get; }
        public BorderLineStyle BorderRight { get; }
        public BorderLineStyle BorderBottom { get; }
        public BorderLineStyle BorderLeft { get; }

        public int TextIndent { get; }

        public bool IsTextWrapped { get; }

        public ContentAlignment TextAlignment { get; }

        public int? Width { get; }

        public int? Height { get; }


		public bool Equals(CellStyle other)
		{
			// Compares through the Font property, so a style with a null font is judged by
			// Default's font.
			return Font.Equals(other.Font) &&
				   FontColour.Equals(other.FontColour) &&
				   BorderTop.Equals(other.BorderTop) &&
				   BorderRight.Equals(other.BorderRight) &&
				   BorderBottom.Equals(other.BorderBottom) &&
				   BorderLeft.Equals(other.BorderLeft) &&
				   TextIndent.Equals(other.TextIndent) &&
				   IsTextWrapped.Equals(other.IsTextWrapped) &&
				   TextAlignment.Equals(other.TextAlignment) &&
				   Width.Equals(other.Width) &&
				   Height.Equals(other.Height);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is CellStyle cs)) return false;
			return Equals(cs);
		}

		public override int GetHashCode()
		{
			// Width and Height are left out of the hash, so styles differing only in them share a
			// hash code, while equal styles still hash alike.
			return new { Font, FontColour, BorderTop, BorderRight, BorderBottom, BorderLeft, TextIndent, IsTextWrapped, TextAlignment }.GetHashCode();
		}
	}
}
