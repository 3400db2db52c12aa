namespace Dorrilia.Spreadsheet.Interfaces
{
    /// <summary>
    /// Defines a proxy for a single open excel worksheet.
    /// </summary>
    public interface IWorksheetProxy
    {
        /// <summary>
        /// Gets the name of the given worksheet.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the name of the containing excel workbook.
        /// </summary>
        string WorkbookName { get; }

        /// <summary>
        /// Gets the ID of the given worksheet.
        /// </summary>
        long Id { get; }

        /// <summary>
        /// Gets the value indicating if the worksheet is protected.
        /// </summary>
        bool IsContentsProtected { get; }
    }
}
