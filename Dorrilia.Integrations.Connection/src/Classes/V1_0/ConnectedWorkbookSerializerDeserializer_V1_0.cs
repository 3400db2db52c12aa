/*
 * Stores a connected workbook as named workbook properties and reads it back, turning each part to
 * and from JSON text through injected delegates. Reading runs the settings getter and then the
 * group-connection getter and builds the model from their results. Writing runs the version,
 * settings and group-connection setters in that order. Each getter and setter catches its own
 * exceptions, logs the workbook name and its own method name, and returns null or false instead.
 */
using Dorrilia.Integrations.Common.Classes;
using Dorrilia.Integrations.Common.Extensions;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Connection.Interfaces.V1_0;
using Dorrilia.Integrations.Connection.Models.V1_0;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;
using Dorrilia.Spreadsheet.Repository;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dorrilia.Integrations.Connection.Classes.V1_0
{
    public class ConnectedWorkbookSerializerDeserializer_V1_0 : IConnectedWorkbookDeserializer_V1_0, IDeserializerProxyAsync<ConnectedWorkbook_V1_0>, IConnectedWorkbookSerializer_V1_0, ISerializerProxyAsync<ConnectedWorkbook_V1_0>, IHasLoggingProxy
    {

        //internal property names
        internal static string WorkbookVersionPropertyName_V1_0 = "WorkbookVersion";
        internal static string WorkbookSettingsPropertyName_V1_0 = "DorriliaSettings";
        internal static string GroupConnectionsPropertyName_V1_0 = "DorriliaConnectionGroups";
        
        //dependencies
        private readonly IWorkbookPropertyRepository<object> _workbookPropertyRepository;
        /// <summary>
        /// Conversion delegates between stored text and the models; the public constructor fills
        /// them with Json.NET calls, and the internal constructor lets other code in the assembly
        /// pass its own.
        /// </summary>
        private readonly Func<string, Version> _workbookVersionDeserializer;
        private readonly Func<string, WorkbookSettings_V1_0> _workbookSettingsDeserializer;
        private readonly Func<string, List<MultiSheetGrouping_V1_0>> _multiSheetGroupingDeserializer;
        private readonly Func<WorkbookSettings_V1_0, string> _workbookSettingsSerializer;
        private readonly Func<List<MultiSheetGrouping_V1_0>, string> _multiSheetGroupingSerializer;
        private readonly Func<Version, string> _workbookVersionSerializer;

        public Dorrilia.Plugins.Logging.LoggingProxy.Interfaces.ILoggingProxy LoggingProxy { get; }

        /// <summary>
        /// Chains to the internal constructor with Json.NET delegates; the version ones use
        /// VersionConverter, so a Version is written and read as a plain string such as "1.0".
        /// </summary>
        public ConnectedWorkbookSerializerDeserializer_V1_0(
            IWorkbookPropertyRepository<object> workbookPropertyRepository,
            ILoggingFactory<ConnectedWorkbookSerializerDeserializer_V1_0> loggingFactory)
            : this(workbookPropertyRepository, loggingFactory.Create(),
            s => JsonConvert.DeserializeObject<Version>(s, new VersionConverter()),
            JsonConvert.DeserializeObject<WorkbookSettings_V1_0>,
            JsonConvert.DeserializeObject<List<MultiSheetGrouping_V1_0>>,
            JsonConvert.SerializeObject,
            JsonConvert.SerializeObject,
            o => JsonConvert.SerializeObject(o, new VersionConverter())
            )
        {
            this._workbookPropertyRepository = workbookPropertyRepository;
        }
        /// <summary>
        /// Each dependency is stored as given with no null check, so a null delegate shows up only
        /// as a logged failure when its getter or setter runs.
        /// </summary>
        internal ConnectedWorkbookSerializerDeserializer_V1_0(
            IWorkbookPropertyRepository<object> workbookPropertyRepository,
            ILoggingProxy loggingProxy,
            Func<string, Version> workbookVersionDeserializer,
            Func<string, WorkbookSettings_V1_0> workbookSettingsDeserializer,
            Func<string, List<MultiSheetGrouping_V1_0>> multiSheetGroupingDeserializer,
            Func<WorkbookSettings_V1_0, string> workbookSettingsSerializer,
            Func<List<MultiSheetGrouping_V1_0>, string> multiSheetGroupingSerializer,
            Func<Version, string> workbookVersionSerializer
            )
        {
            this.LoggingProxy = loggingProxy;
            this._workbookPropertyRepository = workbookPropertyRepository;
            this._workbookVersionDeserializer = workbookVersionDeserializer;
            this._workbookSettingsDeserializer = workbookSettingsDeserializer;
            this._multiSheetGroupingDeserializer = multiSheetGroupingDeserializer;
            this._workbookSettingsSerializer = workbookSettingsSerializer;
            this._multiSheetGroupingSerializer = multiSheetGroupingSerializer;
            this._workbookVersionSerializer = workbookVersionSerializer;
        }


        /// <summary>
        /// Finds the deserialized connected workbook object for a given workbook name.
        /// </summary>
        /// <param name="workbookName"></param>
        /// <returns> ResultWrapper containing the connected workbook for the given workbook name.</returns>
        public async Task<ResultWrapper<ConnectedWorkbook_V1_0>> TryDeserializeAsync(string workbookName)
        {
            // Settings are read before group connections, each in its own awaited call; a failure
            // in one leaves that part null without stopping the other.
            var workbook = new ConnectedWorkbook_V1_0
            {
                WorkbookSettings = await GetWorkbookSettings(workbookName),
                GroupedConnections = await GetGroupConnection(workbookName)
            };

            // Success depends only on the settings: settings without stored groups still succeed
            // with GroupedConnections null, while missing or unreadable settings fail even if
            // groups were read.
            return new ResultWrapper<ConnectedWorkbook_V1_0>(workbook.WorkbookSettings != null, workbook);
        }

        internal virtual async Task<Version> GetWorkbookVersion(string workbookName)
        {
            Version workbookVersion = null;
            try
            {
                object obj = null;
                var result = await this._workbookPropertyRepository.TryReadPropertyAsync(workbookName, WorkbookVersionPropertyName_V1_0);

                // A missing property leaves the result null without logging; only an exception
                // from the read or the parse reaches the catch. The value goes to the parser
                // through ToString, so its text must be the JSON the matching setter wrote.
                if (result.TryGetValue(out obj))
                {
                    workbookVersion = _workbookVersionDeserializer(obj.ToString());
                }
            }
            catch
            {
                // The exception itself is not passed on; null is returned just as for a missing
                // property.
                this.Error($"for workbookName:{workbookName}", "GetWorkbookVersion");
            }

            return workbookVersion;
        }

        /// <summary>
        /// Same read pattern for the settings key; the caller cannot tell a missing, unparseable or
        /// failed read apart.
        /// </summary>
        internal virtual async Task<WorkbookSettings_V1_0> GetWorkbookSettings(string workbookName)
        {
            WorkbookSettings_V1_0 workbookSettings = null;
            try
            {
                object obj = null;
                var result = await this._workbookPropertyRepository.TryReadPropertyAsync(workbookName, WorkbookSettingsPropertyName_V1_0);

                if (result.TryGetValue(out obj))
                {
                    workbookSettings = _workbookSettingsDeserializer(obj.ToString());
                }
            }
            catch
            {
                this.Error($"for workbookName:{workbookName}", "GetWorkbookSettings");
            }

            return workbookSettings;
        }


        /// <summary>
        /// Same read pattern for the group-connections key; the deserialized List is returned as an
        /// IEnumerable.
        /// </summary>
        internal virtual async Task<IEnumerable<MultiSheetGrouping_V1_0>> GetGroupConnection(string workbookName)
        {
            List<MultiSheetGrouping_V1_0> data = null;

            try
            {
                object obj = null;
                var result = await this._workbookPropertyRepository.TryReadPropertyAsync(workbookName, GroupConnectionsPropertyName_V1_0);

                if (result.TryGetValue(out obj))
                {
                    data = _multiSheetGroupingDeserializer(obj.ToString());
                }
            }
            catch
            {
                this.Error($"for workbookName:{workbookName}", "GetGroupConnection");
            }

            return data;
        }

        /// <summary>
        /// Returns the repository's own result for the write; false also covers an exception from
        /// the serializer or the write.
        /// </summary>
        internal virtual async Task<bool> SetWorkbookVersion(Version version, string workbookName)
        {
            bool setResult = false;
            try
            {
                setResult = await this._workbookPropertyRepository.CreateOrUpdatePropertyAsync(workbookName, WorkbookVersionPropertyName_V1_0, _workbookVersionSerializer(version));
            }
            catch
            {
                this.Error($"for workbookName:{workbookName}", "SetWorkbookVersion");
            }
            return setResult;
        }

        internal virtual async Task<bool> SetWorkbookSettings(WorkbookSettings_V1_0 settings, string workbookName)
        {
            bool setResult = false;
            try
            {
                setResult = await this._workbookPropertyRepository.CreateOrUpdatePropertyAsync(workbookName, WorkbookSettingsPropertyName_V1_0, _workbookSettingsSerializer(settings));
            }
            catch
            {
                this.Error($"for workbookName:{workbookName}", "SetWorkbookSettings");
            }
            return setResult;
        }


        internal virtual async Task<bool> SetGroupConnection(IEnumerable<MultiSheetGrouping_V1_0> groupConnections, string workbookName)
        {
            bool setResult = false;
            try
            {
                // ToList is needed because the serializer delegate takes a List; a null argument
                // throws here and is logged as a failed write, so SerializeAsync checks for null
                // first.
                setResult = await this._workbookPropertyRepository.CreateOrUpdatePropertyAsync(workbookName, GroupConnectionsPropertyName_V1_0, _multiSheetGroupingSerializer(groupConnections.ToList()));
            }
            catch
            {
                this.Error($"for workbookName:{workbookName}", "SetGroupConnection");
            }
            return setResult;
        }

        /// <summary>
        /// Returns true only when every attempted write reported success.
        /// </summary>
        public async Task<bool> SerializeAsync(ConnectedWorkbook_V1_0 inputObject, string workbookName)
        {
            bool setSuccess = true;

            // The non-short-circuit & runs every setter even after a failure: a failed version
            // write gives false & true & true = false, yet settings and groups are still written.
            setSuccess = setSuccess & await this.SetWorkbookVersion(inputObject.Version, workbookName);
            setSuccess = setSuccess & await this.SetWorkbookSettings(inputObject.WorkbookSettings, workbookName);
            // With no group connections, no write is made for that key, so whatever the workbook
            // holds under it stays as it was.
            if (inputObject.GroupedConnections != null)
            {
                setSuccess = setSuccess & await this.SetGroupConnection(inputObject.GroupedConnections, workbookName);

            }
            return setSuccess;
        }
    }
}
