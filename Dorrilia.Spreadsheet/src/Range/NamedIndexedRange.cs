/*
 * Indexed range with a settable name, whose IRange members forward to the base shape properties.
 * The name takes no part in equality or hashing, which stay those of IndexedRange.
 */
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Spreadsheet.Range
{
	public class NamedIndexedRange : IndexedRange, INamedRange
	{
		#region Constructors

		public NamedIndexedRange(string name, ISheet sheet, ImmutableRectangle shape)
			: base(sheet, shape)
		{
			Name = name;
		}

		#endregion

		#region Properties

		public string Name { get; set; }

		#endregion

		#region IRange

		ImmutableRectangle IRange.Shape => Shape;

		int IRange.X => X;

		int IRange.Y => Y;

		int IRange.Width => Width;

		int IRange.Height => Height;

		ImmutableVector IRange.Offset => Offset;

		ImmutableVector IRange.Size => Size;

		#endregion
	}
}
