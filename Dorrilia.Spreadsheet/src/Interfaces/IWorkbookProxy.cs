using DynamicData.Binding;
using System.Collections.Generic;

namespace Dorrilia.Spreadsheet.Interfaces
{
    /// <summary>
    /// Defines a proxy for a single open excel file.
    /// </summary>
    public interface IWorkbookProxy
    {
        /// <summary>
        /// Gets the absolute file path.
        /// </summary>
        string FullFilePath { get; }

        /// <summary>
        /// Gets the name of the workbook (Filename.xlsx)
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the value stating if the file is read-only.
        /// </summary>
        bool IsReadOnly { get; }

        /// <summary>
        /// Gets the value stating if the structure of the file is protected
        /// </summary>
        bool IsStructureProtected { get; }

        /// <summary>
        /// Gets the collection of worksheets in the file.
        /// </summary>
        IObservableCollection<IWorksheetProxy> WorksheetProxies { get; }

        /// <summary>
        /// Handles to the open excel file windows.
        /// </summary>
        IEnumerable<long> WindowHandles { get; }
    }
}
