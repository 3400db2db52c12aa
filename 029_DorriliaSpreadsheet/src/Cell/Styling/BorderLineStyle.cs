namespace Dorrilia.Spreadsheet.Cell.Styling
{
	public enum BorderLineStyle
	{
		/// <summary>
		/// None is first, so default(BorderLineStyle) means no border.
		/// </summary>
		None,
		ThinLine,
		MediumLine,
		DashedLine,
		DottedLine,
		ThickLine,
		DoubleLine,
		HairLine
	}
}
