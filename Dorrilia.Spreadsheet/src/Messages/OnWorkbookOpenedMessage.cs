/*
 * Carries the proxy of a workbook that has just been opened.
 */
using Dorrilia.Spreadsheet.Interfaces;

namespace Dorrilia.Spreadsheet.Messages
{
	public class OnWorkbookOpenedMessage
	{
		public OnWorkbookOpenedMessage(IWorkbookProxy workbookProxy)
		{
			WorkbookProxy = workbookProxy;
		}

		public IWorkbookProxy WorkbookProxy { get; }
	}
}
