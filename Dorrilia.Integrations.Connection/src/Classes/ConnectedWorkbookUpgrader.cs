/*
 * Reads a workbook's stored connection data according to the major version it was saved with, and
 * returns it as a current-format connected workbook. For major 0, legacy workbook data is read by
 * workbook name and upgraded to 1.0; then each worksheet's legacy data is read by worksheet id,
 * upgraded and wrapped. For major 1, the workbook and worksheet data are read directly in 1.0
 * form. Worksheets with no stored data are skipped, while a failed workbook read, a failed upgrade
 * or any other major version gives the error result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Integrations.Connection.Interfaces.Legacy;
using Dorrilia.Integrations.Connection.Interfaces.V1_0;
using Dorrilia.Spreadsheet.Interfaces;

namespace Dorrilia.Integrations.Connection.Classes
{
    internal class ConnectedWorkbookUpgrader : IConnectedWorkbookUpgrader
    {
        /// <summary>
        /// Legacy readers and 1.0 upgraders serve only the major-0 path; the 1.0 factories are
        /// shared by both paths so that each path ends in the same model.
        /// </summary>
        private readonly IConnectedWorkbookDeserializer_Legacy _legacyWorkbookDeserializer;
        private readonly IConnectedWorksheetDeserializer_Legacy _legacyWorksheetDeserializer;
        private readonly IConnectedWorksheetSerializer_V1_0 _worksheetSerializerV1;
        private readonly IConnectedWorkbookUpgrader_V1_0 _workbookUpgrader_v1_0;
        private readonly IConnectedWorksheetFactory_V1_0 _worksheetFactoryV10;
        private readonly IConnectedWorksheetUpgrader_V1_0 _worksheetUpgrader_v1_0;
        private readonly IConnectedWorkbookFactory_V1_0 _currentFactory;
        private readonly IConnectedWorkbookDeserializer_V1_0 _currentDeserializer;


        public ConnectedWorkbookUpgrader(
            IConnectedWorkbookDeserializer_Legacy legacyWorkbookDeserializer,
            IConnectedWorkbookUpgrader_V1_0 workbookUpgraderV10,
            IConnectedWorksheetFactory_V1_0 worksheetFactoryV10,
            IConnectedWorkbookFactory_V1_0 currentFactory,
            IConnectedWorkbookDeserializer_V1_0 currentDeserializer,
            IConnectedWorksheetUpgrader_V1_0 worksheetUpgraderV10,
            IConnectedWorksheetDeserializer_Legacy legacyWorksheetDeserializer,
            IConnectedWorksheetSerializer_V1_0 worksheetSerializerV1)
        {
            _legacyWorkbookDeserializer = legacyWorkbookDeserializer;
            _workbookUpgrader_v1_0 = workbookUpgraderV10;
            _worksheetFactoryV10 = worksheetFactoryV10;
            _currentFactory = currentFactory;
            _currentDeserializer = currentDeserializer;
            _worksheetUpgrader_v1_0 = worksheetUpgraderV10;
            _legacyWorksheetDeserializer = legacyWorksheetDeserializer;
            _worksheetSerializerV1 = worksheetSerializerV1;
        }

        /// <summary>
        /// Only the Major part of the version is checked, so 1.3 is read as 1.x data and 2.0 is
        /// rejected. The worksheet list follows the order of workbookProxy.WorksheetProxies.
        /// </summary>
        public async Task<ResultWrapper<IConnectedWorkbook>> TryUpgradeAsync(
            IWorkbookProxy workbookProxy,
            System.Version connectedWorkbookVersion)
        {
            // The name is read once and used for two things: as the key for the workbook-level
            // data and as the name given to the resulting workbook.
            var workbookName = workbookProxy.Name;
            switch (connectedWorkbookVersion.Major)
            {
                case 0:
                    var connectedWorkbookLegacyResult =
                        await _legacyWorkbookDeserializer.TryDeserializeAsync(workbookName);
                    // Without legacy workbook data there is nothing to upgrade, so the worksheets
                    // are not examined at all.
                    if (!connectedWorkbookLegacyResult.TryGetValue(out var connectedWorkbookLegacy))
                    {
                        return ResultWrapper<IConnectedWorkbook>.Error;
                    }

                    if (!_workbookUpgrader_v1_0.TryUpgrade(connectedWorkbookLegacy, workbookName,
                        out var connectedWorkbook_v1_0))
                    {
                        return ResultWrapper<IConnectedWorkbook>.Error;
                    }

                    var listV1 = new List<IConnectedWorksheet>();
                    // Each worksheet is deserialized and awaited one at a time, not in parallel.
                    foreach (var workbookProxyWorksheetProxy in workbookProxy.WorksheetProxies)
                    {
                        var worksheetLegacyResult =
                            await _legacyWorksheetDeserializer.TryDeserializeAsync(workbookProxyWorksheetProxy.Id);
                        if (!worksheetLegacyResult.TryGetValue(out var connectedWorksheetLegacy))
                        {
                            // A sheet with no legacy data is left out of the result and does not
                            // fail the workbook; the proxy list can hold sheets that were never
                            // connected.
                            continue;
                        }

                        if (!_worksheetUpgrader_v1_0.TryUpgrade(connectedWorksheetLegacy,
                            workbookProxyWorksheetProxy.Id,
                            out var connectedWorksheetV1))
                        {
                            // A sheet whose data is present but cannot be upgraded aborts the
                            // whole workbook, and the worksheets gathered so far are discarded.
                            return ResultWrapper<IConnectedWorkbook>.Error;
                        }

                        // The upgraded payload carries no sheet identity of its own here, so the
                        // live proxy's id and name are attached to it.
                        listV1.Add(_worksheetFactoryV10.Create(
                            connectedWorksheetV1,
                            workbookProxyWorksheetProxy.Id,
                            workbookProxyWorksheetProxy.Name));
                    }

                    // The version-1.0 workbook factory combines the upgraded workbook, its
                    // surviving worksheets and the name into the returned model.
                    var workbook =
                        _currentFactory.Create(connectedWorkbook_v1_0, listV1, workbookName);

                    return new ResultWrapper<IConnectedWorkbook>(true, workbook);

                case 1:
                    // Version-1 data is already in the current format, so no upgrader is involved
                    // on this path.
                    var connectedWorkbookResult = await _currentDeserializer.TryDeserializeAsync(workbookName);
                    if (!connectedWorkbookResult.TryGetValue(out var connectedWorkbook))
                    {
                        return ResultWrapper<IConnectedWorkbook>.Error;
                    }

                    var list = new List<IConnectedWorksheet>();
                    foreach (var workbookProxyWorksheetProxy in workbookProxy.WorksheetProxies)
                    {
                        var worksheetResult =
                            await _worksheetSerializerV1.TryDeserializeAsync(workbookProxyWorksheetProxy.Id);
                        if (!worksheetResult.TryGetValue(out var connectedWorksheet))
                        {
                            // As on the legacy path, a sheet with no stored data is skipped rather
                            // than failing.
                            continue;
                        }

                        list.Add(
                            _worksheetFactoryV10.Create(
                                connectedWorksheet,
                                workbookProxyWorksheetProxy.Id,
                                workbookProxyWorksheetProxy.Name));
                    }

                    var workbook1 =
                        _currentFactory.Create(connectedWorkbook, list, workbookName);

                    return new ResultWrapper<IConnectedWorkbook>(true, workbook1);
                // This covers any major version other than 0 or 1, for example 2.0 from a newer
                // format.
                default:
                    return ResultWrapper<IConnectedWorkbook>.Error;
            }
        }
    }
}
