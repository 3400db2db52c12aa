/*
 * Mutable-shape range with a settable name, built either from an offset or from a bounding
 * rectangle assigned to Shape after the base constructor runs.
 */
using Dorrilia.CoreLib.Maths2d;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Spreadsheet.Range
{
	public class NamedMutableShapeRange : MutableShapeRange, INamedRange
	{
		public NamedMutableShapeRange(string name, ISheet sheet, ImmutableVector offset)
			: base(sheet, offset)
		{
			Name = name;
		}

		public NamedMutableShapeRange(string name, ISheet sheet, ImmutableRectangle boundingRect)
			: base(sheet)
		{
			Shape = boundingRect;
			Name = name;
		}

		public string Name { get; set; }
	}
}
