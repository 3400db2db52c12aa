/*
 * Three Redux middlewares each perform a side effect for certain actions and then pass the action
 * on with next(action), so later middleware and the reducers still receive it. The side effect
 * runs first, so reducers only see the action after it has finished. The sheet middleware clears a
 * connection's range in Excel. The persistence middleware writes a connection as JSON into a
 * worksheet custom property. The logging middleware logs every action through SanitizeAction,
 * which reduces it to its type name, the current session id and the add-in version.
 */
using System;
using System.Linq;
using Dorrilia.Addins.Excel.Connection.Actions;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Ribbon;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Addins.Excel.Utils;
using Dorrilia.Redux;
using ExcelDna.Integration;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Sheet.Properties;
using Dorrilia.Addins.Excel.Import.Utils.Grid.Ranges;
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Navigation;

namespace Dorrilia.Addins.Excel.Middlewares
{
    using Excel = Microsoft.Office.Interop.Excel;

    /// <summary>
    /// Small log record. ToString gives log4net a single readable line when the object is logged.
    /// </summary>
    public class ActionLogPayload
    {
        public string type { get; set; }
        public string sessionId { get; set; }
        public string addinVersion { get; set; }

        public override string ToString()
        {
            return $"addinVersion: {addinVersion} type: {type} sessionId: {sessionId}";
        }
    }

    public static class Middlewares
    {
        private static readonly log4net.ILog log =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Only the action's type name is recorded, never its fields. The session id comes from
        /// Store.Instance rather than from the store handed to the middleware.
        /// </summary>
        static object SanitizeAction(IAction action)
        {
            var payload = new ActionLogPayload()
            {
                type = action.GetType().Name,
                sessionId = Store.Instance.GetState().Authentication.Login.SessionId,
                addinVersion = VersioningHelper.Instance.FullVersion
            };
            return payload;
        }

        /// <summary>
        /// Sheet middleware.
        /// </summary>
        public static Middleware<AppState> SheetMiddleware = store => next => action =>
        {
            // Range cleaning uses the live Excel application object, so it acts on the workbook
            // open in Excel at the time of dispatch.
            if (action is CleanConnectionSheetsRangesAction)
            {
                var application = (Excel.Application) ExcelDnaUtil.Application;
                var connection = ((CleanConnectionSheetsRangesAction) action).Connection;
                RangeCleaner.CleanConnectionRange(application, connection);
            }

            return next(action);
        };

        /// <summary>
        /// Persistence middleware.
        /// </summary>
        public static Middleware<AppState> PersistenceMiddleware = store => next => action =>
        {
            if (action is PersistConnectionAction)
            {
                var connectionAction = (PersistConnectionAction) action;
                var connection = connectionAction.Connection;
                // The flag is reset before the sheet lookup, so it is cleared even when no sheet
                // matches the name.
                connection.NeedsSynchronize = false;

                var sheetName = connectionAction.SheetName;
                var sheets = ((Excel.Application) ExcelDnaUtil.Application).ActiveWorkbook.Sheets;

                // Chart sheets are skipped by OfType. Names match ignoring case, and the first
                // match wins: for example, "Data" finds a sheet named "DATA".
                Excel.Worksheet sheet = sheets.OfType<Excel.Worksheet>().FirstOrDefault(s => string.Equals(s.Name, sheetName, StringComparison.OrdinalIgnoreCase));
                if (sheet != null && connection != null)
                {
                    // Wrapping the connection in a one-element list stores a JSON array under the
                    // "connections" property instead of a bare object.
                    var connectionList = new[] {connection}.ToList();
                    SheetProperties.SetCustomProperty(sheet, "connections", Newtonsoft.Json.JsonConvert.SerializeObject(connectionList));
                }
            }
            return next(action);
        };

        /// <summary>
        /// Action log middleware.
        /// </summary>
        public static Middleware<AppState> LogActionsMiddleware = store => next => action =>
        {
            // Every action is logged. The level depends on the action type: ErrorLogAction logs at
            // Error, InfoLogAction at Info, and any other action at Debug.
            var data = SanitizeAction(action);

            if (action is ErrorLogAction)
            {
                log.Error(data);
            }
            else if (action is InfoLogAction)
            {
                log.Info(data);
            }
            else
            {
                log.Debug(data);
            }

            return next(action);
        };
    }
}
