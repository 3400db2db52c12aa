/*
 * Reads the legacy workbook-level settings and connection groupings, each stored as a workbook
 * property under a fixed name, and turns them from text into legacy models. TryDeserializeAsync
 * awaits the settings read, then the groupings read, and wraps both in one legacy workbook. The
 * public constructor plugs in Newtonsoft.Json deserializers, while the internal one accepts any
 * parsing functions. Read or parse failures are logged and turned into null instead of being
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Common.Extensions;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Connection.Interfaces.Legacy;
using Dorrilia.Integrations.Connection.Models.Legacy;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Dorrilia.Spreadsheet.Repository;
using Newtonsoft.Json;

namespace Dorrilia.Integrations.Connection.Classes.Legacy
{
    public class ConnectedWorkbookDeserializer_Legacy : IConnectedWorkbookDeserializer_Legacy,
        IHasLoggingProxy
    {
        /// <summary>
        /// Names of the workbook properties that hold the serialized settings and the serialized
        /// groupings.
        /// </summary>
        internal static string LegacyWorkbookSettingsPropertyName = "DorriliaSettings";
        internal static string LegacyGroupConnectionsPropertyName = "DorriliaConnectionGroups";

        private readonly IWorkbookPropertyRepository<object> _workbookPropertyRepository;

        /// <summary>
        /// Turns the stored settings text into the settings model; the grouping function below does
        /// the same for the list of groupings.
        /// </summary>
        private readonly Func<string, WorkbookSettings_Legacy>
            _workbookSettingsDeserializer;

        private readonly Func<string, List<MultiSheetGrouping_Legacy>>
            _multiSheetGroupingDeserializer;

        public ConnectedWorkbookDeserializer_Legacy(IWorkbookPropertyRepository<object> workbookPropertyRepository,
            ILoggingFactory<ConnectedWorkbookDeserializer_Legacy> loggingFactory)
            : this(workbookPropertyRepository, loggingFactory.Create(),
                JsonConvert.DeserializeObject<WorkbookSettings_Legacy>,
                JsonConvert.DeserializeObject<List<MultiSheetGrouping_Legacy>>)
        {
        }

        internal ConnectedWorkbookDeserializer_Legacy(IWorkbookPropertyRepository<object> workbookPropertyRepository,
            Plugins.Logging.LoggingProxy.Interfaces.ILoggingProxy loggingProxy,
            Func<string, WorkbookSettings_Legacy> workbookSettingsDeserializer,
            Func<string, List<MultiSheetGrouping_Legacy>> multiSheetGroupingDeserializer)
        {
            _workbookPropertyRepository = workbookPropertyRepository;
            LoggingProxy = loggingProxy;
            _workbookSettingsDeserializer = workbookSettingsDeserializer;
            _multiSheetGroupingDeserializer = multiSheetGroupingDeserializer;
        }

        /// <summary>
        /// Success depends only on the settings. A workbook whose groupings are missing or
        /// unreadable still succeeds with GroupedConnections null. Missing settings give a failed
        /// result that still carries the partly filled workbook.
        /// </summary>
        public async Task<ResultWrapper<ConnectedWorkbook_Legacy>> TryDeserializeAsync(string workbookName)
        {
            var output = new ConnectedWorkbook_Legacy
            {
                WorkbookSettings = await GetWorkbookSettings(workbookName),
                GroupedConnections = await GetGroupConnection(workbookName),
            };

            return new ResultWrapper<ConnectedWorkbook_Legacy>(output.WorkbookSettings != null, output);
        }

        internal virtual async Task<WorkbookSettings_Legacy> GetWorkbookSettings(string workbookName)
        {
            try
            {
                // The stored value is an object and reaches the deserializer through ToString.
                if ((await _workbookPropertyRepository.TryReadPropertyAsync(workbookName,
                        LegacyWorkbookSettingsPropertyName)).TryGetValue(out var serializedSettings))
                    return _workbookSettingsDeserializer(serializedSettings.ToString());
            }
            catch
            {
                (this as IHasLoggingProxy).Error($"for workbookName:{workbookName}");
            }

            // Returned both when the property is absent and after a logged failure, so callers
            // cannot tell the two apart.
            return null;
        }

        internal virtual async Task<IEnumerable<MultiSheetGrouping_Legacy>> GetGroupConnection(string workbookName)
        {
            try
            {
                if ((await _workbookPropertyRepository.TryReadPropertyAsync(workbookName,
                        LegacyGroupConnectionsPropertyName)).TryGetValue(
                    out var output))
                    return _multiSheetGroupingDeserializer(output.ToString());
            }
            catch
            {
                (this as IHasLoggingProxy).Error($"for workbookName:{workbookName}");
            }

            // As with the settings, null means either an absent property or a logged read or parse
            // failure.
            return null;
        }

        public ILoggingProxy LoggingProxy { get; }
    }
}
