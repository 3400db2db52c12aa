/*
 * Builds the current-version connected workbook from a workbook proxy. It deserializes the
 * workbook-level data by workbook name, asks the worksheet factory proxy for each sheet by id and
 * name, and passes both to the workbook factory. CreateDummy instead returns a bare workbook
 * stamped with the current version without reading anything.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Integrations.Connection.Interfaces.V1_0;
using Dorrilia.Integrations.Connection.Models;
using Dorrilia.Spreadsheet.Interfaces;

namespace Dorrilia.Integrations.Connection.Classes
{
    internal class CurrentConnectedWorkbookFactoryProxy : ICurrentConnectedWorkbookFactoryProxy
    {
        private readonly IConnectedWorkbookDeserializer_V1_0 _currentWorkbookDeserializer;
        private readonly IConnectedWorkbookFactory_V1_0 _currentConnectedWorkbookFactory;
        private readonly ICurrentConnectedWorksheetFactoryProxy _currentConnectedWorksheetFactoryProxy;
        private readonly ICurrentConnectionVersionProvider _currentConnectionVersionProvider;

        public CurrentConnectedWorkbookFactoryProxy(IConnectedWorkbookDeserializer_V1_0 currentWorkbookDeserializer,
            IConnectedWorkbookFactory_V1_0 currentConnectedWorkbookFactory,
            ICurrentConnectedWorksheetFactoryProxy currentConnectedWorksheetFactoryProxy,
            ICurrentConnectionVersionProvider currentConnectionVersionProvider)
        {
            _currentWorkbookDeserializer = currentWorkbookDeserializer;
            _currentConnectedWorkbookFactory = currentConnectedWorkbookFactory;
            _currentConnectedWorksheetFactoryProxy = currentConnectedWorksheetFactoryProxy;
            _currentConnectionVersionProvider = currentConnectionVersionProvider;
        }

        public async Task<ResultWrapper<IConnectedWorkbook>> TryCreateAsync(IWorkbookProxy workbookProxy)
        {
            // If the workbook-level data cannot be deserialized, no sheets are examined and the
            // Error result is returned.
            if (!(await _currentWorkbookDeserializer.TryDeserializeAsync(workbookProxy.Name)).TryGetValue(
                out var workbook))
                return ResultWrapper<IConnectedWorkbook>.Error;

            var workSheets = new List<IConnectedWorksheet>();

            // Sheets whose creation fails are left out without any signal, so the result still
            // counts as success with fewer sheets, or with none.
            foreach (var worksheetProxy in workbookProxy.WorksheetProxies)
                if ((await _currentConnectedWorksheetFactoryProxy.TryCreateAsync(worksheetProxy.Id,
                    worksheetProxy.Name)).TryGetValue(out var worksheet))
                    workSheets.Add(worksheet);

            // The name given to the factory comes from the proxy, not from the deserialized data.
            var output = _currentConnectedWorkbookFactory.Create(workbook, workSheets, workbookProxy.Name);
            return new ResultWrapper<IConnectedWorkbook>(true, output);
        }

        /// <summary>
        /// Only the name and current version are set; every other member keeps its default.
        /// </summary>
        public IConnectedWorkbook CreateDummy(string workbookName) =>
            new ConnectedWorkbook
            {
                Name = workbookName,
                Version = _currentConnectionVersionProvider.CurrentVersion,
            };
    }
}
