/*
 * Carries the name of a workbook that is about to close.
 */
namespace Dorrilia.Spreadsheet.Messages
{
	public class WorkbookBeforeCloseMessage
    {
        public WorkbookBeforeCloseMessage(string workbookName)
        {
            WorkbookName = workbookName;
        }

	    public string WorkbookName { get; }
	}
}
