/*
 * Visibility states with fixed numeric values, so casts stay stable if the members are reordered.
 */
namespace Dorrilia.Spreadsheet.Enums
{
	public enum ExcelVisibility
	{
		Hidden = 0,
		VeryHidden = 1,
		Visible = 2,
	}
}
