/*
 * Works out which generation of connection data each worksheet of a workbook carries, by checking
 * which known property names are stored on the sheet. GetConnectionSupportLevelsAsync walks the
 * workbook's sheets. For each sheet id it reuses or starts a GetConnectionSupportLevelAsync task
 * held in a shared concurrent cache, so a later call for the same sheet id gets the stored task
 * instead of reading the sheet again. The per-sheet check reads all identifier properties in one
 * repository call and picks the newest level whose names are present. Failures are logged, and the
 * list gathered so far is returned.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Connection.Enumerations;
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Dorrilia.Spreadsheet.Interfaces;
using Dorrilia.Spreadsheet.Repository;

namespace Dorrilia.Integrations.Connection.Classes
{
    public class ConnectionSupportLevelProvider : IConnectionSupportLevelProvider
    {
        #region Constants

        /// <summary>
        /// Property and range names whose presence marks a sheet as holding Dorrilia30 connection
        /// data.
        /// </summary>
        private const string Dorrilia30SheetPropertyConnection = @"connections";
        private const string Dorrilia30SheetPropertyLastRefresh = @"LastImportUtc";
        private const string Dorrilia30SheetRowRangeName = @"RowLabelsRange";
        private const string Dorrilia30SheetColRangeName = @"ColumnLabelsRange";

        /// <summary>
        /// Property names that mark Dorrilia26 data; they are checked last, so they only decide the
        /// level when no newer name is present.
        /// </summary>
        private const string Dorrilia26ViewId = @"viewguid";
        private const string Dorrilia26PageSelector = @"indexSelectorLabelPageMap";
        private const string Dorrilia26Formulas = @"formulaMap";
        private const string Dorrilia26ViewSettings = @"viewSettings";

        /// <summary>
        /// The single property name that marks Dorrilia31 data.
        /// </summary>
        private const string Dorrilia31Connection = @"Dorrilia";

        #endregion

        internal virtual string[] Excel26Identifiers => new[]
            {Dorrilia26ViewId, Dorrilia26PageSelector, Dorrilia26Formulas, Dorrilia26ViewSettings};

        internal virtual string[] Excel30Identifiers => new[]
        {
            Dorrilia30SheetPropertyConnection, Dorrilia30SheetPropertyLastRefresh, Dorrilia30SheetRowRangeName,
            Dorrilia30SheetColRangeName
        };

        internal virtual string[] Excel31Identifiers => new[] {Dorrilia31Connection};

        private readonly IWorksheetPropertyRepository<object> _worksheetPropertyRepository;
        private ILoggingProxy _log;

        /// <summary>
        /// Keyed by worksheet id and storing the task rather than its result, so repeated callers
        /// for one sheet share a single read. Entries are never removed, so an Error result stays
        /// for the life of the provider.
        /// </summary>
        private readonly ConcurrentDictionary<long, Task<ConnectionSupportLevel>> _supportLevelCache
            = new ConcurrentDictionary<long, Task<ConnectionSupportLevel>>();

        public ConnectionSupportLevelProvider(IWorksheetPropertyRepository<object> worksheetPropertyRepository,
            ILoggingFactory<ConnectionSupportLevelProvider> loggingFactory)
        {
            _worksheetPropertyRepository = worksheetPropertyRepository;
            _log = loggingFactory.Create();
        }

        /// <summary>
        /// True when the read properties contain at least one of the Dorrilia31 names as a key,
        /// whatever its value; the 30 and 26 checks below work the same way on their own lists.
        /// </summary>
        internal virtual bool HasAnyExcel31Connections(Dictionary<string, object> identifiers) =>
            Excel31Identifiers.Any(identifiers.ContainsKey);

        internal virtual bool HasAnyExcel30Connections(Dictionary<string, object> identifiers) =>
            Excel30Identifiers.Any(identifiers.ContainsKey);

        internal virtual bool HasAnyExcel26Connections(Dictionary<string, object> identifiers) =>
            Excel26Identifiers.Any(identifiers.ContainsKey);

        internal virtual async Task<ConnectionSupportLevel> GetConnectionSupportLevelAsync(
            IWorksheetProxy worksheetProxy)
        {
            // Asks for the union of all three name lists in one read, so a name shared by two
            // lists is requested only once.
            var readResult =
                await _worksheetPropertyRepository.TryReadPropertiesAsync(worksheetProxy.Id,
                    Excel31Identifiers.Union(Excel30Identifiers.Union(Excel26Identifiers)));

            if (readResult.Success)
            {
                // Checked newest first: a sheet holding both "connections" and "viewguid" is
                // reported as Dorrilia30, not Dorrilia26.
                if (HasAnyExcel31Connections(readResult.Value)) return ConnectionSupportLevel.Dorrilia31;
                if (HasAnyExcel30Connections(readResult.Value)) return ConnectionSupportLevel.Dorrilia30;
                if (HasAnyExcel26Connections(readResult.Value)) return ConnectionSupportLevel.Dorrilia26;
            }

            // Reached both when the read fails and when it succeeds but none of the known names is
            // present, so Error also covers sheets with no connection data at all.
            return ConnectionSupportLevel.Error;
        }

        public async Task<IEnumerable<(IWorksheetProxy, ConnectionSupportLevel)>> GetConnectionSupportLevelsAsync(
            IWorkbookProxy workbookProxy)
        {
            var output = new List<(IWorksheetProxy, ConnectionSupportLevel)>();

            try
            {
                _log.Info($"GetConnectionSupportLevelsAsync running for {workbookProxy.Name}");

                // ToList takes a snapshot of the sheet list before the awaits below, so the loop
                // works on the sheets present at the start.
                foreach (var worksheetProxy in workbookProxy.WorksheetProxies.ToList())
                {
                    // The factory runs only when the id has no entry yet; its task is started then
                    // and stored, and later calls for the same id reuse it.
                    var cachedResult = _supportLevelCache.GetOrAdd(worksheetProxy.Id,
                        _ => { return GetConnectionSupportLevelAsync(worksheetProxy); });

                    // Sheets are awaited one after another, so the output keeps the workbook's
                    // sheet order.
                    output.Add((worksheetProxy, await cachedResult));
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one raised by an awaited cached task, ends the loop
                // here. The sheets already added are still returned, so the caller may get fewer
                // pairs than the workbook has sheets.
                _log.Error($"GetConnectionSupportLevelsAsync error for {workbookProxy.Name}", ex);
                // Swallow errors, return output
            }

            return output;
        }
    }
}
