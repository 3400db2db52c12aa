/*
 * Holds a workbook's file path, name, protection flags and window handles, together with a live
 * collection of its worksheet proxies drawn from a shared cache.
 */
using System;
using System.Collections.Generic;
using Dorrilia.Spreadsheet.Interfaces;
using DynamicData;
using DynamicData.Binding;

namespace Dorrilia.Spreadsheet.Excel.Models
{
    internal class WorkbookProxy : IWorkbookProxy
    {
        public IObservableCollection<IWorksheetProxy> WorksheetProxies { get; } =
            new ObservableCollectionExtended<IWorksheetProxy>();

        internal WorkbookProxy(string fullFilePath, string name, bool isReadOnly, bool isStructureProtected,
            IEnumerable<long> windowHandles, SourceCache<IWorksheetProxy, long> worksheetProxies)
        {
            FullFilePath = fullFilePath;
            Name = name;
            IsReadOnly = isReadOnly;
            IsStructureProtected = isStructureProtected;
            WindowHandles = windowHandles;

            // Binds WorksheetProxies to the cache entries whose WorkbookName equals this
            // workbook's Name, and updates it as entries are added, changed or removed. Name
            // cannot change, so the filter condition stays fixed.
            worksheetProxies.Connect().Filter(ws => ws.WorkbookName == this.Name).
                Bind(WorksheetProxies).Subscribe();
        }

        public string FullFilePath { get; }
        public string Name { get; }
        public bool IsReadOnly { get; set; }
        public bool IsStructureProtected { get; set; }
        public IEnumerable<long> WindowHandles { get; }
    }
}
