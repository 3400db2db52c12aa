/*
 * Converts a workbook between its stored V1_0 form and the in-memory connected workbook, handing
 * the settings and each multi-sheet grouping to the two injected factories. Loading takes the
 * sheets and the name from the caller rather than from the V1_0 object. Saving copies only
 * settings and groupings, so name, version and sheets are not written into the V1_0 object.
 */
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Integrations.Connection.Interfaces.V1_0;
using Dorrilia.Integrations.Connection.Models;
using Dorrilia.Integrations.Connection.Models.V1_0;
using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.Integrations.Connection.Classes.V1_0
{
    internal class ConnectedWorkbookFactory_V1_0 :
        IConnectedWorkbookFactory_V1_0
    {   
        private readonly IWorkbookSettingsFactory_V1_0
            _workbookSettingsFactory;

        private readonly IMultiSheetGroupingFactory_V1_0
            _multiSheetGroupingFactory;

        public ConnectedWorkbookFactory_V1_0(
            IWorkbookSettingsFactory_V1_0 workbookSettingsFactory,
            IMultiSheetGroupingFactory_V1_0 multiSheetGroupingFactory)
        {
            _workbookSettingsFactory = workbookSettingsFactory;
            _multiSheetGroupingFactory = multiSheetGroupingFactory;
        }

        /// <summary>
        /// GroupedConnections stays null when the stored value is null; otherwise Select is lazy,
        /// so each grouping is converted only when the result is enumerated, and every enumeration
        /// builds new grouping objects. The workbook settings are converted at once.
        /// </summary>
        public IConnectedWorkbook Create(
            ConnectedWorkbook_V1_0 connectedWorkbook,
            IEnumerable<IConnectedWorksheet> connectedWorksheets,
            string workbookName)
        {
            ConnectedWorkbook newObject = new ConnectedWorkbook()
            {
                Name = workbookName,
                Version = connectedWorkbook.Version,
                WorkbookSettings =
                    _workbookSettingsFactory.Create(
                        connectedWorkbook.WorkbookSettings),
                GroupedConnections =
                    connectedWorkbook.GroupedConnections?.Select(
                        _multiSheetGroupingFactory.Create),
                ConnectedSheets = connectedWorksheets
            };
            return newObject;
        }

        /// <summary>
        /// The reverse of the method above: settings and groupings are copied the same way, and the
        /// grouping sequence is again deferred.
        /// </summary>
        public ConnectedWorkbook_V1_0 Create(
            IConnectedWorkbook inputObject)
        {
            return new ConnectedWorkbook_V1_0()
            {
                WorkbookSettings =
                    _workbookSettingsFactory.Create(
                        inputObject.WorkbookSettings),
                GroupedConnections =
                    inputObject.GroupedConnections?.Select(
                        _multiSheetGroupingFactory.Create)
            };
        }
    }
}
