namespace Dorrilia.Spreadsheet.Interfaces
{
    /// <summary>
    /// Defines an interface for a worksheet Proxy provider.
    /// </summary>
    public interface IWorksheetProxyProvider
    {
        /// <summary>
        /// Try to get the worksheet proxy with the given id, returns true if the worksheet proxy is retrieved.
        /// </summary>
        /// <param name="id">The given id.</param>
        /// <param name="worksheetProxy">The worksheet proxy.</param>
        /// <returns>True if the worksheet proxy is retrieved.</returns>
        bool TryGetWorksheetProxy(long id, out IWorksheetProxy worksheetProxy);
    }
}
