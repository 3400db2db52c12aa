/*
 * Carries the id and name of a sheet that was added.
 */
namespace Dorrilia.Spreadsheet.Messages
{
	public class OnSheetAddedMessage
	{
		public OnSheetAddedMessage(long sheetId, string sheetName)
		{
			SheetId = sheetId;
			SheetName = sheetName;
		}

		public long SheetId { get; }
		public string SheetName { get; }
	}
}
