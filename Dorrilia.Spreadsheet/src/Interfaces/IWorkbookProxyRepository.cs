using DynamicData;
using DynamicData.Binding;
using System;

namespace Dorrilia.Spreadsheet.Interfaces
{
    /// <summary>
    /// An interface defining all workbook information and access.
    /// </summary>
    public interface IWorkbookProxyRepository : IWorkbookProxyProvider
    {
        /// <summary>
        /// Gets the collection of disabled workbooks in the repository.
        /// </summary>
        IObservableCollection<IWorkbookProxy> DisabledWorkbooks { get; }

        /// <summary>
        /// Gets the collection of workbooks in the repository.
        /// </summary>
        IObservableCollection<IWorkbookProxy> WorkbookProxies { get; }

        /// <summary>
        /// Gets the observable changes of the workbook collection.
        /// </summary>
        /// <returns></returns>
        IObservable<IChangeSet<IWorkbookProxy, string>> GetWorkbookProxyCollectionChangesStream();
    }
}
