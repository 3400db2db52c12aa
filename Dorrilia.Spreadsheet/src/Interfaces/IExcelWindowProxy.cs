namespace Dorrilia.Spreadsheet.Interfaces
{
	/// <summary>
	///     Interface that provide an ExcelWindowHandle of the object.
	/// </summary>
	public interface IExcelWindowProxy
	{
		/// <summary>
		/// The handle is exposed as an int.
		/// </summary>
		int WindowHandle { get; }
	}
}
