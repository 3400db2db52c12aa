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
		HairLine,
		// Names of the other version that Dorrilia.Plugins.Business's CellStyling uses (Sweet: the medium header line).
		NoBorder = None,
		Thin = ThinLine,
		Thick = ThickLine,
		Sweet = MediumLine
	}
}
