using System;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;

namespace Dorrilia.Spreadsheet.Interfaces
{
    /// <summary>
    /// An interface defining all worksheet proxies in Microsoft Excel.
    /// </summary>
    public interface IWorksheetProxyRepository : IWorksheetProxyProvider
    {
        /// <summary>
        /// Gets the collection of worksheet proxies.
        /// </summary>
        IObservableCollection<IWorksheetProxy> WorksheetProxies { get; }

        /// <summary>
        /// Gets the observable changes of the worksheet collection.
        /// </summary>
        /// <returns></returns>
        IObservable<IChangeSet<IWorksheetProxy, long>> GetWorksheetProxyCollectionChangesStream();

        /// <summary>
        /// Render the copy sheet option unavailable for the user.
        /// </summary>
        /// <param name="sheetId">The sheetId.</param>
        /// <returns>True if successfully renders the copy sheet option unavailable for the user.</returns>
        bool TryCopySheet(long sheetId);

        /// <summary>
        /// Try to rename the given sheet.
        /// </summary>
        /// <param name="sheetId">The given sheetId.</param>
        /// <param name="newName">The new name.</param>
        /// <returns></returns>
        Task<bool> TryRenameSheetAsync(long sheetId, string newName);
    }
}
