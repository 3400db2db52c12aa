/*
 * On sheet activation, dispatches UserModulePermission(false) and then selects the connection
 * stored in the sheet's "connections" custom property, then refreshes the toolbar. The property
 * holds a JSON list of ConnectionModel, and only the first entry's Id is used. Nothing is
 * dispatched while SheetManager.ActivateSheetListenerOn is false or while the state has no
 * authentication token. A missing, empty or unreadable property leads to selecting a null
 * connection id.
 */
using System.Collections.Generic;
using System.Reflection;
using Dorrilia.Addins.Excel.Dorrilia.Actions;
using Dorrilia.Addins.Excel.Connection.Actions;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet.Properties;
using Dorrilia.Addins.Excel.Utils;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Ninject;

namespace Dorrilia.Addins.Excel.Import.Utils.Grid.Listeners
{
    public static class SheetListener
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static void ApplicationOnSheetActivate(object sheet)
        {
            if (!SheetManager.ActivateSheetListenerOn) return;

            if (string.IsNullOrEmpty(Store.Instance.GetState().Authentication.Token)) return;

            var worksheet = sheet as Worksheet;
            // Anything that is not a Worksheet gets no property lookup, so connectionId stays
            // null.
            var connectionsJson = worksheet != null ? SheetProperties.GetCustomProperty(worksheet, "connections") : null;
            Store.Instance.Dispatch(ModuleActions.UserModulePermission(false));

            string connectionId = null;
            if (!string.IsNullOrEmpty(connectionsJson))
            {
                try
                {
                    var storedConnections = StateSerializer<List<ConnectionModel>>.Deserialize(connectionsJson);

                    // An empty list gives a null id, the same as having no property.
                    var connectionLast = storedConnections.Count > 0 ? storedConnections[0] : null;
                    connectionId = connectionLast?.Id;
                }
                catch (JsonException e)
                {
                    // Only JSON errors are caught here, and the sheet still gets the null
                    // selection below.
                    Logger.Error("Connections cache was wrong, all stored connections are corrupted.", e);
                }
            }

            // Dispatched even when connectionId is null, so a sheet without stored connections
            // still gets a selection dispatch.
            Store.Instance.Dispatch(ConnectionActions.SelectConnection(connectionId));

            SynchronizeActions.RefreshToolbar();
        }
    }
}
