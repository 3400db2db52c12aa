namespace Dorrilia.Spreadsheet.Interfaces
{
    /// <summary>
    /// Defines an interface for a workbook Proxy provider.
    /// </summary>
    public interface IWorkbookProxyProvider
    {
        /// <summary>
        /// Try to get the workbook proxy with the given name.
        /// </summary>
        /// <param name="name">The given name.</param>
        /// <param name="workbookProxy">The workbook proxy.</param>
        /// <returns>True if the workbook proxy is retrieved.</returns>
        bool TryGetWorkbookProxy(string name, out IWorkbookProxy workbookProxy);
    }
}
